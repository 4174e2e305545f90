/*
 * Lists all pricelists with the IsVisible and Rating values chosen for the current location.
 * GetColumnNames resolves both column names on first use and caches them in the instance. GetAll
 * splices them into the query and aliases them back to IsVisible and Rating, so the Pricelist
 * mapping is the same whichever column was picked.
 */
using Dapper;
using FluentMigrator.Runner;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Entities.Models.MainDB;
using System.Collections.Generic;

namespace QuaraVel.Infrastructure.DataAccess.MainDbRepos
{
    public class PricelistRepository
    {
        private readonly MainDbProvider mainDbProvider;
        private readonly TableInfoHelper tableInfoHelper;
        private string isVisibleCol;
        private string ratingCol;

        public PricelistRepository(MainDbProvider mainDbProvider, TableInfoHelper tableInfoHelper)
        {
            this.mainDbProvider = mainDbProvider;
            this.tableInfoHelper = tableInfoHelper;
        }

        private void GetColumnNames(System.Data.IDbConnection conn)
        {
            if (isVisibleCol is null)
            {
                isVisibleCol = tableInfoHelper.GetLocalizedColumnName(conn, "Pricelists", "IsVisible", LocalizationType.Location);
            }

            if (ratingCol is null)
            {
                ratingCol = tableInfoHelper.GetLocalizedColumnName(conn, "Pricelists", "Rating", LocalizationType.Location);
            }
        }

        public IEnumerable<Pricelist> GetAll()
        {
            using (var conn = mainDbProvider.NewConnection())
            {
                GetColumnNames(conn);
                // No visibility filter is applied here, so hidden pricelists are returned too,
                // with their IsVisible value.
                var q = "SELECT Id, Name, Date, CurrencyFormat, " + isVisibleCol + " as IsVisible, " + ratingCol + " as Rating FROM Pricelists";
                return conn.Query<Pricelist>(q);
            }
        }
    }
}
