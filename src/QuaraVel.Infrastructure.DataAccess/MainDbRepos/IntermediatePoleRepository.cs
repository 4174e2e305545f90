/*
 * Looks up rows in the main database's IntemediatePoles table, which are keyed by part id and
 * depth. Callers can list the distinct part ids, list the depths stored for one part, or fetch the
 * row for an exact part and depth. Each method opens and disposes its own connection.
 */
using Dapper;
using QuaraVel.Core.Entities.Models.MainDB;
using System.Collections.Generic;
using System.Data;

namespace QuaraVel.Infrastructure.DataAccess.MainDbRepos
{
    public class IntermediatePoleRepository
    {
        private readonly MainDbProvider mainDbProvider;

        public IntermediatePoleRepository(MainDbProvider mainDbProvider)
        {
            this.mainDbProvider = mainDbProvider;
        }

        public IntermediatePole Get(string partId, double depth)
        {
            using (IDbConnection conn = mainDbProvider.NewConnection())
            {
                var sql = "SELECT * FROM IntemediatePoles WHERE PartId = @Id AND Depth = @Depth";
                // Depth is a double compared with =, so only an exactly equal stored value
                // matches. When no row matches, the result is null.
                return conn.QueryFirstOrDefault<IntermediatePole>(sql, new { Id = partId, Depth = depth });
            }
        }

        public IEnumerable<string> GetAllIds()
        {
            using (IDbConnection conn = mainDbProvider.NewConnection())
            {
                // DISTINCT returns each part id once, sorted by PartId.
                var sql = "SELECT DISTINCT PartId FROM IntemediatePoles Order by PartId";
                return conn.Query<string>(sql);
            }
        }

        public IEnumerable<double> GetDepths(string partId)
        {
            using (IDbConnection conn = mainDbProvider.NewConnection())
            {
                var sql = "SELECT Depth FROM IntemediatePoles WHERE PartId =@Id";
                // The depths come back with no ORDER BY, and a part with no rows gives an empty
                // sequence.
                return conn.Query<double>(sql, new { Id = partId });
            }
        }
    }
}
