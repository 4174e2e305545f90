/*
 * Reads works from the main database by Id, by folder, or through a text search that also marks
 * which works have already been chosen.
 */
using Dapper;
using QuaraVel.Core.Entities.Models.MainDB;
using QuaraVel.Infrastructure.DAL;

namespace QuaraVel.Infrastructure.Repositories.MainDbRepos;

public class WorkRepository
{
    private readonly MainDbProvider mainDbProvider;

    public WorkRepository(MainDbProvider mainDbProvider)
    {
        this.mainDbProvider = mainDbProvider;
    }

    public Work Get(string id)
    {
        using var conn = mainDbProvider.NewConnection();

        const string query = "SELECT * FROM Works WHERE Id = @Id";
        var parameters = new { Id = id };
        return conn.QueryFirstOrDefault<Work>(query, parameters);
    }

    public IEnumerable<Work> GetFromFolder(int folderId)
    {
        using var conn = mainDbProvider.NewConnection();

        // Only works directly in folderId are returned; works in its subfolders are not included.
        const string query = "SELECT * FROM Works WHERE FolderId = @Id";
        var parameters = new {Id = folderId};
        return conn.Query<Work>(query, parameters);
    }

    /// <summary>
    /// Возвращает все доступные работы, упорядоченные в алфавитном порядке по коду
    /// </summary>
    public IEnumerable<QuaraVel.Core.Entities.Work> Query(string searchQuery, IEnumerable<string> selectedIds, IEnumerable<int> categories)
    {
        using var conn = mainDbProvider.NewConnection();

        // IsEnabledToSelect is true for works whose Id is not in selectedIds, and IsUserWork is
        // fixed to FALSE for every row from this table.
        const string query = "SELECT Id as Id, Name as Name, Unit as Unit, FolderId as FolderId, Id not in @Ids as IsEnabledToSelect, FALSE as IsUserWork" +
                              " FROM Works WHERE FolderId in @Categories AND (TOUPPER(Id) LIKE @SearchQuery OR TOUPPER(Name) LIKE @SearchQuery) " +
                              "ORDER BY Id";
        var parameters = new {
            SearchQuery = $"%{searchQuery.ToUpper()}%", 
            Ids = selectedIds, 
            Categories = categories
        };
        return conn.Query<QuaraVel.Core.Entities.Work>(query, parameters);
    }
}
