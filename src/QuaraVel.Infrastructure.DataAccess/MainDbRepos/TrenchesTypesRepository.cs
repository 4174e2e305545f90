/*
 * Reads the TrenchesTypes table as TrenchType objects with every column. Get returns the row with
 * the given id, or null when no row has it, and GetAll returns all rows unfiltered. Each call
 * opens and disposes its own connection.
 */
using System.Collections.Generic;
using Dapper;
using QuaraVel.Core.Entities.Models.MainDB;

namespace QuaraVel.Infrastructure.DataAccess.MainDbRepos
{
    public class TrenchesTypesRepository
    {
        private readonly MainDbProvider mainDbProvider;

        public TrenchesTypesRepository(MainDbProvider mainDbProvider)
        {
            this.mainDbProvider = mainDbProvider;
        }

        public TrenchType Get(string id)
        {
            using (var conn = mainDbProvider.NewConnection())
            {
                var q = "SELECT * FROM TrenchesTypes WHERE Id = @Id";
                return conn.QueryFirstOrDefault<TrenchType>(q, new { Id = id });
            }
        }

        public IEnumerable<TrenchType> GetAll()
        {
            using (var conn = mainDbProvider.NewConnection())
            {
                var q = "SELECT * FROM TrenchesTypes";
                return conn.Query<TrenchType>(q);
            }
        }
    }
}
