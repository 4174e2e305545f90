/*
 * Returns every PartsPrices row as a PartPrice, opening a fresh connection for each call.
 */
using Dapper;
using QuaraVel.Core.Entities.Models.MainDB;
using QuaraVel.Infrastructure.DAL;
using System.Collections.Generic;

namespace QuaraVel.Infrastructure.Repositories.MainDbRepos;

public class PartsPricesRepository
{
    private readonly MainDbProvider mainDbProvider;

    public PartsPricesRepository(MainDbProvider mainDbProvider)
    {
        this.mainDbProvider = mainDbProvider;
    }

    public IEnumerable<PartPrice> GetAll()
    {
        using var conn = mainDbProvider.NewConnection();

        // SELECT * lets Dapper map columns to PartPrice members by name and ignore columns that
        // have no match.
        return conn.Query<PartPrice>("SELECT * FROM PartsPrices");
    }
}
