/*
 * Reads visible standard project folders from the main database, filtering every query on a
 * visibility column whose localized name is resolved once through TableInfoHelper and cached in
 * isVisibleCol. Each query method opens its own connection and calls GetColumnNames on it before
 * interpolating the cached column name into the SQL. GetAllNestedVisibleIds walks the folder tree
 * with a recursive query and then narrows the result to visible rows. GetFolderIdForCountry looks
 * a folder up by the uppercased globalized location taken from preferences.
 */
using System.Data;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Entities.Models.MainDB;
using QuaraVel.Infrastructure.DAL;
using Dapper;

namespace QuaraVel.Infrastructure.Repositories.MainDbRepos;

public class StandardProjectsRepository
{
    private readonly MainDbProvider mainDbProvider;
    private readonly TableInfoHelper tableInfoHelper;
    private readonly IPreferencesRepository preferencesRepository;
    /// <summary>
    /// Localized name of the visibility column; it is null until the first GetColumnNames call and
    /// is then reused for the lifetime of the instance.
    /// </summary>
    private string isVisibleCol;

    public StandardProjectsRepository(MainDbProvider mainDbProvider, TableInfoHelper tableInfoHelper, IPreferencesRepository preferencesRepository)
    {
        this.mainDbProvider = mainDbProvider;
        this.tableInfoHelper = tableInfoHelper;
        this.preferencesRepository = preferencesRepository;
    }

    public List<int> GetAllNestedVisibleIds(int parentId)
    {
        using var conn = mainDbProvider.NewConnection();

        // The anchor picks the direct children of parentId and the recursive part adds their
        // children, so the result holds every descendant at any depth but not parentId itself.
        const string query = @"
with recursive cte (Id, Number, Name, ParentId) as (
  select
    Id, Number, Name, ParentId
  from
    StandardProjects
  where
    ParentId = @Id
  union all
  select
    p.Id, p.Number, p.Name, p.ParentId
  from
    StandardProjects p
  inner join
    cte on p.ParentId = cte.Id
)
select Id from cte;";

        var parameters = new { Id = parentId };
        var ids = conn.Query<int>(query, parameters).ToList();
        // Visibility is checked in a second query on the same open connection, not inside the
        // recursive query.
        return SelectOnlyVisible(ids, conn);
    }

    private List<int> SelectOnlyVisible(List<int> ids, IDbConnection conn)
    {
        GetColumnNames(conn);

        // The column name is interpolated because a column identifier cannot be passed as a
        // parameter, while Dapper expands @Ids into one parameter per id.
        var query = $"SELECT Id, ParentId, Number, Name, UseInLop, ImageIndex, {isVisibleCol} as Visibility FROM StandardProjects WHERE Id IN @Ids AND Visibility=TRUE";
        var parameters = new { Ids = ids };
        return conn.Query<StandardProject>(query, parameters).Select(n => n.Id).ToList();
    }

    public IEnumerable<StandardProject> GetAll()
    {
        using var conn = mainDbProvider.NewConnection();
        GetColumnNames(conn);

        var query = $"SELECT Id, ParentId, Number, Name, UseInLop, ImageIndex, {isVisibleCol} as Visibility FROM StandardProjects WHERE Visibility=TRUE";
        return conn.Query<StandardProject>(query);
    }

    public int GetFolderIdForCountry()
    {
        var preferences = preferencesRepository.GetPreferences();
        var number = preferences.GlobalizedLocation.ToUpper();
        // For example, a globalized location "xx" is searched as Number "XX", and 0 comes back
        // when no visible folder has that Number.
        return GetProjectByNumber(number)?.Id ?? 0;
    }

    /// <summary>
    /// Возвращает объект норматива (папки) из БД по его идентификатору
    /// </summary>
    public StandardProject GetProject(int id)
    {
        using var conn = mainDbProvider.NewConnection();
        GetColumnNames(conn);

        var query = $"SELECT Id, ParentId, Number, Name, UseInLop, ImageIndex, {isVisibleCol} as Visibility FROM StandardProjects WHERE Id = @Id AND Visibility=TRUE";
        var parameters = new { Id = id };
        // Returns null when the id does not exist or its row is not visible.
        return conn.QueryFirstOrDefault<StandardProject>(query, parameters);
    }

    private StandardProject GetProjectByNumber(string number)
    {
        using var conn = mainDbProvider.NewConnection();
        GetColumnNames(conn);

        var query = $"SELECT Id, ParentId, Number, Name, UseInLop, ImageIndex, {isVisibleCol} as Visibility FROM StandardProjects WHERE Number = @Number AND Visibility=TRUE";
        var parameters = new { Number = number };
        return conn.QueryFirstOrDefault<StandardProject>(query, parameters);
    }

    private void GetColumnNames(IDbConnection conn)
    {
        // Only the first call reads the table schema; later calls keep the cached name.
        if (isVisibleCol == null)
        {
            isVisibleCol = tableInfoHelper.GetLocalizedColumnName(conn, "StandardProjects", "IsVisible", LocalizationType.Location);
        }
    }
}
