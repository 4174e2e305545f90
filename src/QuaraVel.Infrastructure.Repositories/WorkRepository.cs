/*
 * Reads user-defined works from the user database through Dapper, opening a fresh connection for
 * each call and disposing it before returning. GetWork loads one work by Id and stamps the
 * requested quantity on it. GetAllWorks loads every work and marks which ones may still be
 * selected.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using QuaraVel.Infrastructure.DAL;
using QuaraVel.Core.Entities;

namespace QuaraVel.Infrastructure.Repositories
{
    public class WorkRepository
	{
        private readonly QuaraVelDbContext context;
        private readonly UserDbProvider userDbProvider;

        public WorkRepository(QuaraVelDbContext context, UserDbProvider userDbProvider)
        {
            this.context = context;
            this.userDbProvider = userDbProvider;
        }

        public Work GetWork(string id, double quantity)
        {
            using (var connection = userDbProvider.NewConnectionToUserDb())
            {
                var sql = $"SELECT * FROM Works WHERE Id = @Id";

                // When no row matches, a stub Work carrying the requested Id and quantity is
                // returned with IdNotFound set, so callers always receive an object.
                var work = connection.QueryFirstOrDefault<Work>(sql, new { id });
                if (work != null)
                {
                    work.Quantity = quantity;
                    work.IdNotFound = false;
                    work.IsUserWork = true;
                }
                else
                {
                    work = new Work
                    {
                        Id = id,
                        Quantity = quantity,
                        IdNotFound = true,
                        IsUserWork = false
                    };
                }

                return work;
            }
        }

        /// <summary>
        /// idsOfChosenWorks must not be null, because Contains is called on it for each row.
        /// </summary>
        public IEnumerable<Work> GetAllWorks(List<string> idsOfChosenWorks)
        {
            using (var connection = userDbProvider.NewConnectionToUserDb())
            {
                var sql = $"SELECT * FROM Works";

                var works = connection.Query<Work>(sql);
                foreach (var work in works)
                {
                    // A work whose Id is already in the chosen list becomes unselectable; e.g.
                    // with chosen ["A"], work "A" gets false and work "B" gets true.
                    work.IsEnabledToSelect = !idsOfChosenWorks.Contains(work.Id);
                    work.IsUserWork = true;
                }

                return works;
            }
        }
    }
}
