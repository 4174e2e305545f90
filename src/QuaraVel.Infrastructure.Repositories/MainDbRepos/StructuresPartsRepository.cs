/*
 * Reads structure parts from the main database, either those belonging to one structure or the
 * whole table; each call opens and disposes its own connection.
 */
using Dapper;
using QuaraVel.Core.Entities.Models.MainDB;
using QuaraVel.Infrastructure.DAL;

namespace QuaraVel.Infrastructure.Repositories.MainDbRepos;

public class StructuresPartsRepository
{
    private readonly MainDbProvider mainDbProvider;

    public StructuresPartsRepository(MainDbProvider mainDbProvider)
    {
        this.mainDbProvider = mainDbProvider;
    }

    /// <summary>
    /// Возвращает варианты стройдеталей для заданного конструктива
    /// </summary>
    public IEnumerable<StructurePart> Get(string structureId)
    {
        using var conn = mainDbProvider.NewConnection();

        const string query = "SELECT * FROM StructuresParts WHERE StructureId = @StructureId";
        var parameters = new {StructureId = structureId};
        // An unknown structureId gives an empty sequence rather than null, and because Dapper
        // buffers rows by default the sequence stays readable after the connection is disposed.
        return conn.Query<StructurePart>(query, parameters);
    }

    public IEnumerable<StructurePart> GetAll()
    {
        using var conn = mainDbProvider.NewConnection();

        const string query = "SELECT * FROM StructuresParts";
        return conn.Query<StructurePart>(query);
    }
}
