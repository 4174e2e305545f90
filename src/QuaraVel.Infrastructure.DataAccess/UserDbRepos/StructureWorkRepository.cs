/*
 * Returns the StructuresWorks rows that belong to one structure, matched on StructureId. A
 * structure with no works gives an empty sequence. StructureRepository.Get uses this to fill a
 * structure's Works list.
 */
using System.Collections.Generic;
using System.Data;
using QuaraVel.Core.Entities.Models.UserDB;
using Dapper;

namespace QuaraVel.Infrastructure.DataAccess.UserDbRepos
{
    public class StructureWorkRepository
    {
        private readonly UserDbProvider userDbProvider;
        public StructureWorkRepository(UserDbProvider userDbProvider)
        {
            this.userDbProvider = userDbProvider;
        }

        public IEnumerable<StructureWork> Get(string structureId)
        {
            using (IDbConnection conn = userDbProvider.NewConnection())
            {
                var sql = "SELECT * FROM StructuresWorks WHERE StructureId = @Id";
                return conn.Query<StructureWork>(sql, new { Id = structureId });
            }
        }
    }
}
