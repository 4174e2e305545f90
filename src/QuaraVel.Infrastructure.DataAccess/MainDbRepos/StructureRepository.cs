/*
 * Reads rows of the Structures table by id, all at once, or by trying a list of LIKE patterns
 * within a set of standard project folders. Get returns null for an unknown id.
 */
using System;
using System.Collections.Generic;
using Dapper;
using QuaraVel.Core.Entities.Models.MainDB;

namespace QuaraVel.Infrastructure.DataAccess.MainDbRepos
{
    public class StructureRepository
    {
        private readonly MainDbProvider mainDbProvider;

        public StructureRepository(MainDbProvider mainDbProvider)
        {
            this.mainDbProvider = mainDbProvider;
        }

        public Structure Get(string id)
        {
            using (var conn = mainDbProvider.NewConnection())
            {
                var q = "SELECT * FROM Structures WHERE Id = @Id";
                return conn.QueryFirstOrDefault<Structure>(q, new { Id = id });
            }
        }

        public IEnumerable<Structure> GetAll()
        {
            using (var conn = mainDbProvider.NewConnection())
            {
                var q = "SELECT * FROM Structures";
                return conn.Query<Structure>(q);
            }
        }

        public Structure Find(List<string> patterns, List<int> folderIds)
        {
            // Both lists are required. An empty patterns list is allowed and simply yields null.
            if (folderIds is null || patterns is null)
            {
                throw new ArgumentNullException();
            }

            var query = "SELECT * FROM Structures WHERE Id LIKE @Pattern ESCAPE '\\' AND StandardProjectId IN @Ids";
            using (var conn = mainDbProvider.NewConnection())
            {
                // Patterns are tried in list order on one connection, and the first one that
                // matches any structure in the given folders wins. Each pattern is used as a LIKE
                // pattern, so the caller supplies % and _ and escapes literal characters with a
                // backslash. Returns null if no pattern matches.
                foreach (var pattern in patterns)
                {
                    var result = conn.QueryFirstOrDefault<Structure>(query, new { Pattern = pattern, Ids = folderIds });
                    if (!(result is null))
                    {
                        return result;
                    }
                }
            }

            return null;
        }
    }
}
