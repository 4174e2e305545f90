/*
 * Reads the folder tree of user works from the WorksFolders table, where each row points to its
 * parent through ParentId. One method returns only direct children, and the other walks the whole
 * subtree with a recursive query.
 */
using Dapper;
using QuaraVel.Core.Entities;
using QuaraVel.Infrastructure.DAL;
using System.Collections.Generic;

namespace QuaraVel.Infrastructure.Repositories.UserDbRepos
{
    public class WorksFoldersRepository
    {
        private readonly UserDbProvider userDbProvider;

        public WorksFoldersRepository(UserDbProvider userDbProvider)
        {
            this.userDbProvider = userDbProvider;
        }

        /// <summary>
        /// Returns only the folders whose ParentId equals folderId, one level down.
        /// </summary>
        public IEnumerable<FolderUserWorks> GetSubfolders(int folderId)
        {
            using var connection = userDbProvider.NewConnection();
            string sqlQuery = $"SELECT * FROM WorksFolders WHERE ParentId = @Id";
            var parameters = new { Id = folderId };
            return connection.Query<FolderUserWorks>(sqlQuery, parameters);
        }

        /// <summary>
        /// The recursive query starts from the direct children and keeps joining rows whose
        /// ParentId is a folder already found. For folders 1 → 2 → 3, folderId 1 yields 2 and 3 but
        /// never 1 itself.
        /// </summary>
        public IEnumerable<FolderUserWorks> GetNestedSubfolders(int folderId)
        {
            using var connection = userDbProvider.NewConnection();
            string sqlQuery = $"WITH RECURSIVE DirectoryCTE " +
                              $"AS (SELECT Id, ParentId, Name FROM WorksFolders WHERE ParentId = @Id UNION ALL " +
                              $"SELECT t.Id, t.ParentId, t.Name FROM WorksFolders t INNER JOIN DirectoryCTE cte ON t.ParentId = cte.Id ) " +
                              $"SELECT * FROM DirectoryCTE;";
            var parameters = new { Id = folderId };
            return connection.Query<FolderUserWorks>(sqlQuery, parameters);
        }

    }
}
