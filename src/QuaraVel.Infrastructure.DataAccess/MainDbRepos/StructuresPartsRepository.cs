/*
 * Reads the StructuresParts table as StructurePart objects. Get returns the rows whose StructureId
 * equals the given id, or an empty sequence when there are none, and GetAll returns every row.
 * Each call opens and disposes its own connection.
 */
using Dapper;
using QuaraVel.Core.Entities.Models.MainDB;
using System.Collections.Generic;

namespace QuaraVel.Infrastructure.DataAccess.MainDbRepos
{
    public class StructuresPartsRepository
    {
        private readonly MainDbProvider mainDbProvider;

        public StructuresPartsRepository(MainDbProvider mainDbProvider)
        {
            this.mainDbProvider = mainDbProvider;
        }

        public IEnumerable<StructurePart> Get(string structureId)
        {
            using (var conn = mainDbProvider.NewConnection())
            {
                return conn.Query<StructurePart>("SELECT * FROM StructuresParts WHERE StructureId = @StructureId", new { StructureId = structureId });
            }
        }

        public IEnumerable<StructurePart> GetAll()
        {
            using (var conn = mainDbProvider.NewConnection())
            {
                return conn.Query<StructurePart>("SELECT * FROM StructuresParts");
            }
        }
    }
}
