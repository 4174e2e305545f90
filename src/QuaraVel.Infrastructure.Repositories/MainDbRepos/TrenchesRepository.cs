/*
 * Reads trenches from the main database, either one by Id or the whole table, with each call on
 * its own short-lived connection.
 */
using QuaraVel.Core.Entities.Models.MainDB;
using QuaraVel.Infrastructure.DAL;
using Dapper;

namespace QuaraVel.Infrastructure.Repositories.MainDbRepos;

public class TrenchesRepository
{
    private readonly MainDbProvider mainDbProvider;

    public TrenchesRepository(MainDbProvider mainDbProvider)
    {
        this.mainDbProvider = mainDbProvider;
    }

    public Trench Get(string id)
    {
        using var conn = mainDbProvider.NewConnection();

        const string query = "SELECT * FROM Trenches WHERE Id = @Id";
        var parameters = new { Id = id };
        // Returns null when no trench has this Id.
        return conn.QueryFirstOrDefault<Trench>(query, parameters);
    }

    public IEnumerable<Trench> GetAll()
    {
        using var conn = mainDbProvider.NewConnection();

        const string query = "SELECT * FROM Trenches";
        return conn.Query<Trench>(query);
    }
}
