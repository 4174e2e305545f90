/*
 * Returns the work folders below a given folder, either its direct children only or all of its
 * descendants through a recursive query; neither result includes the starting folder.
 */
using Dapper;
using QuaraVel.Core.Entities;
using QuaraVel.Infrastructure.DAL;

namespace QuaraVel.Infrastructure.Repositories.MainDbRepos;

public class WorksFoldersRepository
{
    private readonly MainDbProvider mainDbProvider;

    public WorksFoldersRepository(MainDbProvider mainDbProvider)
    {
        this.mainDbProvider = mainDbProvider;
    }

    /// <summary>
    /// Возвращает дочерние папки работ для указанной папки
    /// </summary>
    public IEnumerable<FolderMainWorks> GetSubfolders(int folderId)
    {
        using var conn = mainDbProvider.NewConnection();

        // Only one level down; deeper folders need GetNestedSubfolders.
        const string query = "SELECT * FROM WorksFolders WHERE ParentId = @Id";
        var parameters = new {Id = folderId};
        return conn.Query<FolderMainWorks>(query, parameters);
    }
    
    /// <summary>
    /// Возвращает дочерние папки работ для указанной папки на произвольную глубину
    /// </summary>
    public IEnumerable<FolderMainWorks> GetNestedSubfolders(int folderId)
    {
        using var conn = mainDbProvider.NewConnection();

        // The recursive part selects Id, ParentId and Name, so the anchor's SELECT * must yield
        // those three columns in that order for UNION ALL to combine them.
        const string query = @"
WITH RECURSIVE DirectoryCTE AS (
    SELECT * FROM WorksFolders WHERE ParentId = @Id
    UNION ALL
    SELECT t.Id, t.ParentId, t.Name
    FROM WorksFolders t
    INNER JOIN DirectoryCTE cte ON t.ParentId = cte.Id 
)
SELECT * FROM DirectoryCTE;";

        var parameters = new {Id = folderId};
        return conn.Query<FolderMainWorks>(query, parameters);
    }
}
