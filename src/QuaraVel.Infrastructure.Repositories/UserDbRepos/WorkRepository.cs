/*
 * Reads, searches and adds rows of the Works table in the user database through Dapper, with a new
 * connection from UserDbProvider for each call. Query maps its results to the core Work entity,
 * while Get and Insert use the user database Work model.
 */
using Dapper;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Entities.Models.UserDB;
using QuaraVel.Infrastructure.DAL;
using System.Collections.Generic;
using Work = QuaraVel.Core.Entities.Models.UserDB.Work;

namespace QuaraVel.Infrastructure.Repositories.UserDbRepos
{
    public class WorkRepository
    {
        private readonly UserDbProvider userDbProvider;

        public WorkRepository(UserDbProvider userDbProvider)
        {
            this.userDbProvider = userDbProvider;
        }

        /// <summary>
        /// Returns null when no work has this Id.
        /// </summary>
        public Work Get(string id)
        {
            using var connection = userDbProvider.NewConnection();
            string sqlQuery = $"SELECT * FROM Works WHERE Id = @Id";
            var parameters = new { Id = id };
            return connection.QueryFirstOrDefault<Work>(sqlQuery, parameters);
        }

        /// <summary>
        /// Returns works whose FolderId is in categories and whose Id or Name contains the search
        /// text regardless of case, ordered by Id. Works whose Id is in selectedIds come back with
        /// IsEnabledToSelect false. searchQuery must not be null.
        /// </summary>
        public IEnumerable<QuaraVel.Core.Entities.Work> Query(string searchQuery, IEnumerable<string> selectedIds, IEnumerable<int> categories)
        {
            using var connection = userDbProvider.NewConnection();
            string sqlQuery = "SELECT Id as Id,"
                + " Name as Name,"
                + " DefaultUnit as Unit,"
                + " FolderId as FolderId,"
                + " Id not in @Ids as IsEnabledToSelect,"
                + " TRUE as IsUserWork"
                + " FROM Works"
                + " WHERE FolderId in @Categories AND (TOUPPER(Id) LIKE @SearchQuery OR TOUPPER(Name) LIKE @SearchQuery)"
                + " ORDER BY Id";

            var parameters = new { SearchQuery = $"%{searchQuery.ToUpper()}%", Ids = selectedIds, Categories = categories };

            var res = connection.Query<QuaraVel.Core.Entities.Work>(sqlQuery, parameters);

            return res;
        }

        public void Insert(Work work)
        {
            using var connection = userDbProvider.NewConnection();
            connection.Open();
            using var transaction = connection.BeginTransaction();
            try
            {
                // A new work is always stored with FolderId 0. INSERT or IGNORE keeps the existing
                // row instead of failing when the insert hits a constraint conflict.
                string sqlQuery = "INSERT or IGNORE INTO Works (Id, Name, DefaultUnit, FolderId) " +
                    "VALUES (@Id, @Name, @DefaultUnit, 0)";

                connection.Execute(sqlQuery, work, transaction);

                transaction.Commit();
            }
            catch
            {
                transaction.Rollback();
                throw;
            }
        }
    }
}
