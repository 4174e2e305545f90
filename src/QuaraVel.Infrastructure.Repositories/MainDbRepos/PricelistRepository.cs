/*
 * Loads all pricelists, whose visibility and rating columns have localized names that are looked
 * up through TableInfoHelper and cached in fields. GetAll first resolves those names on its own
 * connection. It then aliases them back to IsVisible and Rating so Dapper can map them.
 */
using Dapper;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Entities.Models.MainDB;
using QuaraVel.Infrastructure.DAL;
using System.Collections.Generic;


namespace QuaraVel.Infrastructure.Repositories.MainDbRepos;

public class PricelistRepository
{
    private readonly MainDbProvider mainDbProvider;
    private readonly TableInfoHelper tableInfoHelper;
    /// <summary>
    /// These stay null until the first GetAll fills them, and later calls on this instance reuse
    /// the cached names without another lookup.
    /// </summary>
    private string? isVisibleCol;
    private string? ratingCol;

    public PricelistRepository(MainDbProvider mainDbProvider, TableInfoHelper tableInfoHelper)
    {
        this.mainDbProvider = mainDbProvider;
        this.tableInfoHelper = tableInfoHelper;
    }

    private void GetColumnNames(System.Data.IDbConnection conn)
    {
        if (isVisibleCol == null)
        {
            isVisibleCol = tableInfoHelper.GetLocalizedColumnName(conn, "Pricelists", "IsVisible",
                LocalizationType.Locclm);
        }
        if (ratingCol == null)
        {
            ratingCol = tableInfoHelper.GetLocalizedColumnName(conn, "Pricelists", "Rating",
                LocalizationType.Locclm);
        }
    }

    public IEnumerable<Pricelist> GetAll()
    {
        using var conn = mainDbProvider.NewConnection();
        GetColumnNames(conn);

        // Names come from nameof, so the table is Pricelists, and renaming a Pricelist property
        // also renames the column being queried.
        var sql =
        $"SELECT {nameof(Pricelist.Id)}, {nameof(Pricelist.Name)}, {nameof(Pricelist.Date)}, {nameof(Pricelist.CurrencyFormat)}, {isVisibleCol} as {nameof(Pricelist.IsVisible)}, {ratingCol} as {nameof(Pricelist.Rating)} " +
        $"FROM {nameof(Pricelist)}s";

        return conn.Query<Pricelist>(sql);
    }
}
