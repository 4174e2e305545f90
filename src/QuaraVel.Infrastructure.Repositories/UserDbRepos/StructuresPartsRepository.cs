/*
 * Reads rows of the StructuresParts table in the user database through Dapper. Each call opens its
 * own connection from UserDbProvider and either filters by structure id or returns the whole
 * table.
 */
using Dapper;
using QuaraVel.Core.Entities.Models.UserDB;
using QuaraVel.Infrastructure.DAL;
using System.Collections.Generic;

namespace QuaraVel.Infrastructure.Repositories.UserDbRepos
{
    public class StructuresPartsRepository
    {
        private readonly UserDbProvider userDbProvider;

        public StructuresPartsRepository(UserDbProvider userDbProvider)
        {
            this.userDbProvider = userDbProvider;
        }

        /// <summary>
        /// Matches on StructureId and returns an empty sequence when the structure has no parts.
        /// </summary>
        public IEnumerable<StructurePart> Get(string structureId)
        {
            using var connection = userDbProvider.NewConnection();
            string sqlQuery = $"SELECT * FROM StructuresParts WHERE StructureId = @StructureId";
            var parameters = new { StructureId = structureId };
            return connection.Query<StructurePart>(sqlQuery, parameters);
        }

        /// <summary>
        /// Returns every row, whatever its structure.
        /// </summary>
        public IEnumerable<StructurePart> GetAll()
        {
            using var connection = userDbProvider.NewConnection();
            string sqlQuery = $"SELECT * FROM StructuresParts";
            return connection.Query<StructurePart>(sqlQuery);
        }
    }
}
