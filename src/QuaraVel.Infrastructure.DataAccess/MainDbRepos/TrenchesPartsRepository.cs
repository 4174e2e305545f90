/*
 * Returns the TrenchesParts rows whose TrenchId equals the given id as TrenchPart objects, or an
 * empty sequence when there are none, using a new connection per call.
 */
using Dapper;
using QuaraVel.Core.Entities.Models.MainDB;
using System.Collections.Generic;

namespace QuaraVel.Infrastructure.DataAccess.MainDbRepos
{
    public class TrenchesPartsRepository
    {
        private readonly MainDbProvider mainDbProvider;

        public TrenchesPartsRepository(MainDbProvider mainDbProvider)
        {
            this.mainDbProvider = mainDbProvider;
        }

        public IEnumerable<TrenchPart> Get(string trenchId)
        {
            using (var conn = mainDbProvider.NewConnection())
            {
                var q = "SELECT * FROM TrenchesParts WHERE TrenchId = @Id";
                return conn.Query<TrenchPart>(q, new { Id = trenchId });
            }
        }
    }
}
