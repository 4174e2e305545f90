/*
 * Reads works from the main database by id, by folder, and by a text search limited to a set of
 * folders. Each method opens its own connection and returns the rows as Dapper maps them.
 */
using System.Collections.Generic;
using Dapper;
using QuaraVel.Core.Entities.Models.MainDB;

namespace QuaraVel.Infrastructure.DataAccess.MainDbRepos
{
    public class WorkRepository
    {
        private readonly MainDbProvider mainDbProvider;

        public WorkRepository(MainDbProvider mainDbProvider)
        {
            this.mainDbProvider = mainDbProvider;
        }

        public Work Get(string id)
        {
            using (var conn = this.mainDbProvider.NewConnection())
            {
                var sql = "SELECT * FROM Works WHERE Id = @Id";
                var param = new { Id = id };
                var query = conn.QueryFirstOrDefault<Work>(sql, param);
                // Null when no work has that id.
                return query;
            }
        }

        public IEnumerable<Work> GetFromFolder(int folderId)
        {
            using (var conn = this.mainDbProvider.NewConnection())
            {
                var sql = "SELECT * FROM Works WHERE FolderId = @Id";
                var param = new { Id = folderId };
                var query = conn.Query<Work>(sql, param);
                return query;
            }
        }

        public IEnumerable<Core.Entities.Work> Query(string searchQuery, IEnumerable<string> selectedIds, IEnumerable<int> categories)
        {
            using (var conn = this.mainDbProvider.NewConnection())
            {
                // IsEnabledToSelect is false for works whose Id is already in selectedIds, and
                // IsUserWork is FALSE for every row. Dapper expands the in @Ids and in @Categories
                // lists.
                var sql = "SELECT Id as Id, Name as Name, Unit as Unit, FolderId as FolderId, Id not in @Ids as IsEnabledToSelect, FALSE as IsUserWork FROM Works WHERE FolderId in @Categories AND (TOUPPER(Id) LIKE @SearchQuery OR TOUPPER(Name) LIKE @SearchQuery) ORDER BY Id";
                // The search text is upper-cased and wrapped in %, so it matches anywhere in Id or
                // Name regardless of case. For example, "pipe" becomes "%PIPE%".
                var param = new { SearchQuery = "%" + searchQuery.ToUpper() + "%", Ids = selectedIds, Categories = categories };
                var query = conn.Query<Core.Entities.Work>(sql, param);
                return query;
            }
        }
    }
}
