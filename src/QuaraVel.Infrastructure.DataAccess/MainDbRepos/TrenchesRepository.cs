/*
 * Reads the Trenches table as Trench objects with every column. Get returns the row with the given
 * id, or null when there is none, and GetAll returns all rows. Each call opens and disposes its
 * own connection.
 */
using System.Collections.Generic;
using Dapper;
using QuaraVel.Core.Entities.Models.MainDB;

namespace QuaraVel.Infrastructure.DataAccess.MainDbRepos
{
    public class TrenchesRepository
    {
        private readonly MainDbProvider mainDbProvider;

        public TrenchesRepository(MainDbProvider mainDbProvider)
        {
            this.mainDbProvider = mainDbProvider;
        }

        public Trench Get(string id)
        {
            using (var conn = mainDbProvider.NewConnection())
            {
                var q = "SELECT * FROM Trenches WHERE Id = @Id";
                return conn.QueryFirstOrDefault<Trench>(q, new { Id = id });
            }
        }

        public IEnumerable<Trench> GetAll()
        {
            using (var conn = mainDbProvider.NewConnection())
            {
                var q = "SELECT * FROM Trenches";
                return conn.Query<Trench>(q);
            }
        }
    }
}
