/*
 * Loads every row of the main database's Locations table, sorted ascending by its Order column.
 * The rows are returned in an ObservableCollection built from the query result.
 */
using Dapper;
using QuaraVel.Core.Entities.Models.MainDB;
using System.Collections.ObjectModel;
using System.Data;

namespace QuaraVel.Infrastructure.DataAccess.MainDbRepos
{
    public class LocatoinRepository
    {
        private readonly MainDbProvider mainDbProvider;

        public LocatoinRepository(MainDbProvider mainDbProvider)
        {
            this.mainDbProvider = mainDbProvider;
        }

        public ObservableCollection<Location> GetLocationsCollection()
        {
            using (IDbConnection conn = mainDbProvider.NewConnection())
            {
                // Order is quoted with backticks because ORDER is an SQL keyword.
                var sql = "SELECT Id, Name, Language, `Order`, UIVisibility FROM Locations ORDER BY Locations.`Order` ASC;";
                return new ObservableCollection<Location>(conn.Query<Location>(sql));
            }
        }
    }
}
