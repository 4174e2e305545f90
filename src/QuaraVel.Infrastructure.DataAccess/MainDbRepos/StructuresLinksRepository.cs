/*
 * Returns every row of the StructuresLinks table as StructureLink objects, with no filter or
 * ordering, opening a new connection for each call.
 */
using Dapper;
using QuaraVel.Core.Entities.Models.MainDB;
using System.Collections.Generic;

namespace QuaraVel.Infrastructure.DataAccess.MainDbRepos
{
    public class StructuresLinksRepository
    {
        private readonly MainDbProvider mainDbProvider;

        public StructuresLinksRepository(MainDbProvider mainDbProvider)
        {
            this.mainDbProvider = mainDbProvider;
        }

        public IEnumerable<StructureLink> GetAll()
        {
            using (var conn = mainDbProvider.NewConnection())
            {
                var q = "SELECT * FROM StructuresLinks";
                return conn.Query<StructureLink>(q);
            }
        }
    }
}
