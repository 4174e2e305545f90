/*
 * Returns every row of the StructuresLinks table as StructureLink objects, using a connection that
 * is disposed once Dapper has buffered the rows.
 */
using QuaraVel.Core.Entities.Models.MainDB;
using QuaraVel.Infrastructure.DAL;
using Dapper;

namespace QuaraVel.Infrastructure.Repositories.MainDbRepos;

public class StructuresLinksRepository
{
    private readonly MainDbProvider mainDbProvider;

    public StructuresLinksRepository(MainDbProvider mainDbProvider)
    {
        this.mainDbProvider = mainDbProvider;
    }

    public IEnumerable<StructureLink> GetAll()
    {
        using var conn = mainDbProvider.NewConnection();

        const string query = "SELECT * FROM StructuresLinks";
        return conn.Query<StructureLink>(query);
    }
}
