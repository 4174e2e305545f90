/*
 * Loads every location, sorted by its Order column ascending, into an ObservableCollection that a
 * caller can bind to.
 */
using Dapper;
using QuaraVel.Core.Entities.Models.MainDB;
using QuaraVel.Infrastructure.DAL;
using System.Collections.ObjectModel;

namespace QuaraVel.Infrastructure.Repositories.MainDbRepos;

public class LocatoinRepository
{
    private readonly MainDbProvider mainDbProvider;

    public LocatoinRepository(MainDbProvider mainDbProvider)
    {
        this.mainDbProvider = mainDbProvider;
    }

    public ObservableCollection<Location> GetLocationsCollection()
    {
        using var conn = mainDbProvider.NewConnection();

        // Order is backtick-quoted because it is an SQL keyword, and Dapper maps the five selected
        // columns onto Location by name.
        var locCollection = conn.Query<Location>("SELECT Id, Name, Language, `Order`, UIVisibility FROM Locations " +
                                                 "ORDER BY Locations.`Order` ASC;");

        return new ObservableCollection<Location>(locCollection);
    }
}
