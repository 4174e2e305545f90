/*
 * Reads StructuresParts rows from the user database. Get returns the parts of one structure,
 * matched on StructureId, and GetAll returns the rows of every structure. StructureRepository.Get
 * uses Get to fill a structure's Parts list.
 */
using System.Collections.Generic;
using Dapper;
using System.Data;
using QuaraVel.Core.Entities.Models.UserDB;

namespace QuaraVel.Infrastructure.DataAccess.UserDbRepos
{
    public class StructuresPartsRepository
    {
        private readonly UserDbProvider userDbProvider;
        
        public StructuresPartsRepository(UserDbProvider userDbProvider)
        {
            this.userDbProvider = userDbProvider;
        }

        public IEnumerable<StructurePart> Get(string structureId)
        {
            using (IDbConnection conn = userDbProvider.NewConnection())
            {
                var sql = "SELECT * FROM StructuresParts WHERE StructureId = @StructureId";
                // An unknown structure id gives an empty sequence rather than null.
                return conn.Query<StructurePart>(sql, new { StructureId = structureId });
            }
        }

        public IEnumerable<StructurePart> GetAll()
        {
            using (IDbConnection conn = userDbProvider.NewConnection())
            {
                var sql = "SELECT * FROM StructuresParts";
                return conn.Query<StructurePart>(sql);
            }
        }
    }
}
