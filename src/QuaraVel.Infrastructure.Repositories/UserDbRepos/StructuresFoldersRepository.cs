/*
 * Reads every row of the StructuresFolders table in the user database through Dapper, opening a
 * new connection from UserDbProvider for each call.
 */
using Dapper;
using QuaraVel.Core.Entities.Models.UserDB;
using QuaraVel.Infrastructure.DAL;
using System.Collections.Generic;

namespace QuaraVel.Infrastructure.Repositories.UserDbRepos
{
    public class StructuresFoldersRepository
    {
        private readonly UserDbProvider userDbProvider;

        public StructuresFoldersRepository(UserDbProvider userDbProvider)
        {
            this.userDbProvider = userDbProvider;
        }

        public IEnumerable<StructureFolder> GetAll()
        {
            using var connection = userDbProvider.NewConnection();
            string sqlQuery = $"SELECT * FROM StructuresFolders";
            return connection.Query<StructureFolder>(sqlQuery);
        }

    }
}
