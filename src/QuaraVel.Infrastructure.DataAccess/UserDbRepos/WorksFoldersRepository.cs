/*
 * Reads the user database's WorksFolders tree, where each folder points to its parent through
 * ParentId. GetSubfolders returns only the direct children of a folder. GetNestedSubfolders walks
 * the whole subtree beneath it.
 */
using Dapper;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Entities.Models.UserDB;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace QuaraVel.Infrastructure.DataAccess.UserDbRepos
{
    public class WorksFoldersRepository
    {
        private readonly UserDbProvider userDbProvider;

        public WorksFoldersRepository(UserDbProvider userDbProvider)
        {
            this.userDbProvider = userDbProvider;
        }

        public IEnumerable<FolderUserWorks> GetSubfolders(int folderId)
        {
            using (IDbConnection conn = userDbProvider.NewConnection())
            {
                var sql = "SELECT * FROM WorksFolders WHERE ParentId = @Id";
                // Returns only the first level below folderId, and an empty sequence when the
                // folder has no children.
                return conn.Query<FolderUserWorks>(sql, new { Id = folderId });
            }
        }

        public IEnumerable<FolderUserWorks> GetNestedSubfolders(int folderId)
        {
            using (IDbConnection conn = userDbProvider.NewConnection())
            {
                var build = new StringBuilder();
                // This is a recursive CTE. The anchor selects the children of folderId, and each
                // UNION ALL pass adds folders whose ParentId is an Id already collected. For
                // example, with 2 under 1 and 5 under 2, folderId 1 returns both 2 and 5.
                build.AppendLine(@"WITH RECURSIVE DirectoryCTE AS (");
                build.AppendLine(@"SELECT Id, ParentId, Name FROM WorksFolders WHERE ParentId = @Id");
                build.AppendLine(@"UNION ALL");
                build.AppendLine(@"SELECT t.Id, t.ParentId, t.Name FROM WorksFolders t INNER JOIN DirectoryCTE cte ON t.ParentId = cte.Id ) SELECT * FROM DirectoryCTE;");
 
                var sql = build.ToString();

                return conn.Query<FolderUserWorks>(sql, new { Id = folderId });
            }
        }
    }
}
