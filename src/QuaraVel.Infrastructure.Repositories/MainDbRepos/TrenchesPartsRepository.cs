/*
 * Returns the part variants stored for one trench by matching TrenchId; an unknown id yields an
 * empty sequence, and the connection is disposed after Dapper has buffered the rows.
 */
using QuaraVel.Core.Entities.Models.MainDB;
using QuaraVel.Infrastructure.DAL;
using Dapper;

namespace QuaraVel.Infrastructure.Repositories.MainDbRepos;

public class TrenchesPartsRepository
{
    private readonly MainDbProvider mainDbProvider;

    public TrenchesPartsRepository(MainDbProvider mainDbProvider)
    {
        this.mainDbProvider = mainDbProvider;
    }

    /// <summary>
    /// Возвращает варианты стройдеталей для заданной траншеи
    /// </summary>
    public IEnumerable<TrenchPart> Get(string trenchId)
    {
        using var conn = mainDbProvider.NewConnection();

        const string query = "SELECT * FROM TrenchesParts WHERE TrenchId = @Id";
        var parameters = new { Id = trenchId };
        return conn.Query<TrenchPart>(query, parameters);
    }


}
