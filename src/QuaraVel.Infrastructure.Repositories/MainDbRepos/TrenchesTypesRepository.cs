/*
 * Reads trench types from the main database, either one by Id or the whole table, with each call
 * on its own short-lived connection.
 */
using QuaraVel.Core.Entities.Models.MainDB;
using QuaraVel.Infrastructure.DAL;
using Dapper;

namespace QuaraVel.Infrastructure.Repositories.MainDbRepos;

public class TrenchesTypesRepository
{
    private readonly MainDbProvider mainDbProvider;

    public TrenchesTypesRepository(MainDbProvider mainDbProvider)
    {
        this.mainDbProvider = mainDbProvider;
    }


    public TrenchType Get(string id)
    {
        using var conn = mainDbProvider.NewConnection();

        const string query = "SELECT * FROM TrenchesTypes WHERE Id = @Id";
        var parameters = new { Id = id };
        // Returns null when no trench type has this Id.
        return conn.QueryFirstOrDefault<TrenchType>(query, parameters);
    }

    public IEnumerable<TrenchType> GetAll()
    {
        using var conn = mainDbProvider.NewConnection();

        const string query = "SELECT * FROM TrenchesTypes";
        return conn.Query<TrenchType>(query);
    }
}
