/*
 * Reads, searches and adds user-defined works in the user database's Works table. Get returns one
 * row as the UserDB Work model. Query returns search results as the Core Work entity, with
 * IsEnabledToSelect and IsUserWork computed in the SQL. Insert adds a row, or silently skips it
 * when it would break a constraint.
 */
using Dapper;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Entities.Models.UserDB;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace QuaraVel.Infrastructure.DataAccess.UserDbRepos
{
    public class WorkRepository
    {
        private readonly UserDbProvider userDbProvider;

        public WorkRepository(UserDbProvider userDbProvider)
        {
            this.userDbProvider = userDbProvider;
        }

        public QuaraVel.Core.Entities.Models.UserDB.Work Get(string id)
        {
            using (IDbConnection conn = userDbProvider.NewConnection())
            {
                var sql = "SELECT * FROM Works WHERE Id = @Id";
                // Returns null when no row has this Id.
                return conn.QueryFirstOrDefault<QuaraVel.Core.Entities.Models.UserDB.Work>(sql, new { Id = id });
            }
        }

        public IEnumerable<Core.Entities.Work> Query(string searchQuery, IEnumerable<string> selectedIds, IEnumerable<int> categories)
        {
            using (IDbConnection conn = userDbProvider.NewConnection())
            {
                StringBuilder build = new StringBuilder();
                // Dapper expands the @Ids and @Categories sequences into parameter lists for the
                // IN tests. IsEnabledToSelect is true for works not in selectedIds, and IsUserWork
                // is TRUE for every row. Id and Name are upper-cased and matched with LIKE against
                // the upper-cased search text. For example, 'cab' becomes '%CAB%' and matches an
                // Id of 'XCABLE'.
                build.AppendLine("SELECT Id as Id, Name as Name, DefaultUnit as Unit, FolderId as FolderId, Id not in @Ids as IsEnabledToSelect, TRUE as IsUserWork FROM Works WHERE FolderId in @Categories AND (TOUPPER(Id) LIKE @SearchQuery OR TOUPPER(Name) LIKE @SearchQuery) ORDER BY Id");
                var sql = build.ToString();
                // searchQuery must not be null, because ToUpper is called on it. An empty string
                // gives '%%', which matches every work in the given folders.
                var parameters = new { SearchQuery = $"%{searchQuery.ToUpper()}%", Categories = categories, Ids = selectedIds};

                return conn.Query<Core.Entities.Work>(sql, parameters);
            }
        }

        public void Insert(QuaraVel.Core.Entities.Models.UserDB.Work work)
        {
            using (IDbConnection conn = userDbProvider.NewConnection())
            {
                conn.Open();
                using (IDbTransaction txn = conn.BeginTransaction())
                {
                    try
                    {
                        // FolderId is always written as 0. OR IGNORE skips the insert without an
                        // error when it would break a constraint such as a duplicate Id.
                        var sql = @"INSERT or IGNORE INTO Works (Id, Name, DefaultUnit, FolderId) VALUES (@Id, @Name, @DefaultUnit, 0)";
                        conn.Execute(sql, work, txn);

                        txn.Commit();
                    }
                    catch
                    {
                        txn.Rollback();
                        throw;
                    }
                }
            }
        }
    }
}
