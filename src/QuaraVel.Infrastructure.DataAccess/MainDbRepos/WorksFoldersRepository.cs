/*
 * Reads the folder tree for works from the main database. It returns either the direct children of
 * a folder or all of its descendants, and each call opens its own connection.
 */
using System.Collections.Generic;
using Dapper;
using QuaraVel.Core.Entities.Models.MainDB;

namespace QuaraVel.Infrastructure.DataAccess.MainDbRepos
{
    public class WorksFoldersRepository
    {
        private readonly MainDbProvider mainDbProvider;

        public WorksFoldersRepository(MainDbProvider mainDbProvider)
        {
            this.mainDbProvider = mainDbProvider;
        }

        public IEnumerable<Core.Entities.FolderMainWorks> GetSubfolders(int folderId)
        {
            using (var conn = this.mainDbProvider.NewConnection())
            {
                // Only one level down; the folder itself is not returned.
                var sql = "SELECT * FROM WorksFolders WHERE ParentId = @Id";
                var param = new { Id = folderId };
                var query = conn.Query<Core.Entities.FolderMainWorks>(sql, param);
                return query;
            }
        }

        public IEnumerable<Core.Entities.FolderMainWorks> GetNestedSubfolders(int folderId)
        {
            using (var conn = this.mainDbProvider.NewConnection())
            {
                // The recursive CTE starts from the direct children of @Id and repeatedly adds
                // folders whose ParentId is an Id already found. For a chain 1→2→3, asking for 1
                // returns 2 and 3 but not 1. The recursive part names Id, ParentId and Name, so
                // the anchor's SELECT * has to give the same three columns for UNION ALL to line
                // up.
                var sql = "WITH RECURSIVE DirectoryCTE AS " + 
                          "(SELECT * FROM WorksFolders WHERE ParentId = @Id " +
                          "UNION ALL SELECT t.Id, t.ParentId, t.Name FROM WorksFolders t INNER JOIN DirectoryCTE cte ON t.ParentId = cte.Id ) " +
                          "SELECT * FROM DirectoryCTE;";
                var param = new { Id = folderId };
                var query = conn.Query<Core.Entities.FolderMainWorks>(sql, param);
                return query;
            }
        }
    }
}
