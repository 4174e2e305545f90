/*
 * Reads the StructuresWorks rows that belong to one structure id from the user database, using
 * Dapper and a new connection from UserDbProvider for each call.
 */
using Dapper;
using QuaraVel.Core.Entities.Models.UserDB;
using QuaraVel.Infrastructure.DAL;
using System.Collections.Generic;

namespace QuaraVel.Infrastructure.Repositories.UserDbRepos
{
    public class StructureWorkRepository
    {
        private readonly UserDbProvider userDbProvider;

        public StructureWorkRepository(UserDbProvider userDbProvider)
        {
            this.userDbProvider = userDbProvider;
        }

        /// <summary>
        /// Returns an empty sequence when the structure has no rows.
        /// </summary>
        public IEnumerable<StructureWork> Get(string structureId)
        {
            using var connection = userDbProvider.NewConnection();
            string sqlQuery = "SELECT * FROM StructuresWorks WHERE StructureId = @Id";
            var parameters = new { Id = structureId };
            return connection.Query<StructureWork>(sqlQuery, parameters);
        }
    }
}
