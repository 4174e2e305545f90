/*
 * Reads every row of the user database's StructuresFolders table into StructureFolder objects.
 * There is no filtering or ordering, and the connection is disposed when the call returns.
 */
using System.Collections.Generic;
using Dapper;
using System.Data;
using QuaraVel.Core.Entities.Models.UserDB;

namespace QuaraVel.Infrastructure.DataAccess.UserDbRepos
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
            using (IDbConnection conn = userDbProvider.NewConnection())
            {
                var sql = "SELECT * FROM StructuresFolders";
                return conn.Query<StructureFolder>(sql);
            }
        }
    }
}
