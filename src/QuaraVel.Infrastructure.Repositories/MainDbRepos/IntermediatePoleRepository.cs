/*
 * Reads intermediate pole rows with Dapper. Each method opens its own connection from the provider
 * and disposes it on return. GetAllIds lists distinct part ids in sorted order, GetDepths lists
 * the depths stored for one id, and Get returns one row by id and depth.
 */
using Dapper;
using QuaraVel.Core.Entities.Models.MainDB;
using QuaraVel.Infrastructure.DAL;
using System.Collections.Generic;

namespace QuaraVel.Infrastructure.Repositories.MainDbRepos;

public class IntermediatePoleRepository
{
    private readonly MainDbProvider mainDbProvider;

    public IntermediatePoleRepository(MainDbProvider mainDbProvider)
    {
        this.mainDbProvider = mainDbProvider;
    }

    /// <summary>
    /// Returns null when no row matches. Depth is compared exactly as a double, so pass a value
    /// taken from GetDepths.
    /// </summary>
    public IntermediatePole? Get(string partId, double depth)
    {
        using var conn = mainDbProvider.NewConnection();

        return conn.QueryFirstOrDefault<IntermediatePole>("SELECT * FROM IntemediatePoles WHERE PartId = @Id AND Depth = @Depth", new { Id = partId, Depth = depth });
    }

    public IEnumerable<string> GetAllIds()
    {
        using var conn = mainDbProvider.NewConnection();

        return conn.Query<string>("SELECT DISTINCT PartId FROM IntemediatePoles Order by PartId");
    }

    public IEnumerable<double> GetDepths(string partId)
    {
        using var conn = mainDbProvider.NewConnection();

        return conn.Query<double>("SELECT Depth FROM IntemediatePoles WHERE PartId =@Id", new { Id = partId });
    }
}
