/*
 * Returns every row of PartsPrices as PartPrice objects, mapped by Dapper on matching column
 * names, with no filtering or localization, opening a new connection per call.
 */
using Dapper;
using QuaraVel.Core.Entities.Models.MainDB;
using System.Collections.Generic;

namespace QuaraVel.Infrastructure.DataAccess.MainDbRepos
{
    public class PartsPricesRepository
    {
        private readonly MainDbProvider mainDbProvider;

        public PartsPricesRepository(MainDbProvider mainDbProvider)
        {
            this.mainDbProvider = mainDbProvider;
        }

        public IEnumerable<PartPrice> GetAll()
        {
            using (var conn = mainDbProvider.NewConnection())
            {
                var q = "SELECT * FROM PartsPrices";
                return conn.Query<PartPrice>(q);
            }
        }
    }
}
