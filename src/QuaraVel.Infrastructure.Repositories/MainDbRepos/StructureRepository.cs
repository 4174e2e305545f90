/*
 * Reads structures from the main database by exact Id, as a whole table, or by a prioritized list
 * of Id patterns restricted to a set of folders; each method opens and disposes its own
 * connection.
 */
using Dapper;
using QuaraVel.Infrastructure.DAL;
using QuaraVel.Core.Entities.Models.MainDB;

namespace QuaraVel.Infrastructure.Repositories.MainDbRepos;

public class StructureRepository
{
    private readonly MainDbProvider mainDbProvider;

    public StructureRepository(MainDbProvider mainDbProvider)
    {
        this.mainDbProvider = mainDbProvider;
    }

    public Structure Get(string id)
    {
        using var conn = mainDbProvider.NewConnection();

        const string query = "SELECT * FROM Structures WHERE Id = @Id";
        var parameters = new { Id = id };
        return (conn.QueryFirstOrDefault<Structure>(query, parameters));
    }

    public IEnumerable<Structure> GetAll()
    {
        using var conn = mainDbProvider.NewConnection();

        const string query = "SELECT * FROM Structures";
        return conn.Query<Structure>(query);
    }

    public Structure Find(List<string> patterns, List<int> folderIds)
    {
        // Either list being null throws, while an empty patterns list skips the loop and returns
        // null without querying.
        if (folderIds is null || patterns is null)
        {
            throw new ArgumentNullException();
        }

        // Запрос к БД сначала проверяется по Id конструктива, а затем к ним добавляются фильтры (принадлежность папкам)
        var query = "SELECT * FROM Structures WHERE Id LIKE @Pattern ESCAPE '\\' AND StandardProjectId IN @Ids";
        using var conn = mainDbProvider.NewConnection();
        // Среди версий конструктивов до фильтрации выбирается первый подходящий, поэтому порядок в списке важен
        foreach (var currentPattern in patterns)
        {
            var parameters = new { Pattern = currentPattern, Ids = folderIds };
            // The query has no ORDER BY, so which of several rows matching one pattern comes first
            // is left to the database.
            var result = conn.QueryFirstOrDefault<Structure>(query, parameters);
            if (result != null)
            {
                return result;
            }
        }

        // Reached when no pattern matched a structure in the given folders.
        return null;
    }


}
