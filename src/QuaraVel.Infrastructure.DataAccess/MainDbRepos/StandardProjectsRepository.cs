/*
 * Reads the StandardProjects folder tree and returns only projects whose location-specific
 * visibility flag is true. GetAllNestedVisibleIds walks the tree below a parent with a recursive
 * query, then filters the ids through SelectOnlyVisible on the same connection.
 * GetFolderIdForCountry finds the folder whose Number equals the upper-cased globalized location
 * from preferences. The visibility column name is resolved on first use and cached in
 * isVisibleCol.
 */
using Dapper;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Entities.Models.MainDB;
using System.Collections.Generic;
using System.Linq;

namespace QuaraVel.Infrastructure.DataAccess.MainDbRepos
{
    public class StandardProjectsRepository
    {
        private readonly MainDbProvider mainDbProvider;
        private readonly TableInfoHelper tableInfoHelper;
        private readonly IPreferencesRepository preferencesRepository;
        private string isVisibleCol;

        public StandardProjectsRepository(MainDbProvider mainDbProvider, TableInfoHelper tableInfoHelper, IPreferencesRepository preferencesRepository)
        {
            this.mainDbProvider = mainDbProvider;
            this.tableInfoHelper = tableInfoHelper;
            this.preferencesRepository = preferencesRepository;
        }

        public List<int> GetAllNestedVisibleIds(int parentId)
        {
            using (var conn = mainDbProvider.NewConnection())
            {
                // The recursive CTE starts from the direct children of parentId and repeatedly
                // adds the children of rows already found. It therefore yields every descendant at
                // any depth, but not the parent itself. Example: if 2 and 3 have parent 1 and 4
                // has parent 3, Id 1 gives 2, 3 and 4. UNION ALL does not drop repeats, so
                // ParentId links must not form a cycle.
                var q = "with recursive cte (Id, Number, Name, ParentId) as (select " +
                    "    Id, Number, Name, ParentId" +
                    "  from StandardProjects" +
                    "  where ParentId = @Id" +
                    "  union all" +
                    "  select p.Id, p.Number, p.Name, p.ParentId" +
                    "  from StandardProjects p inner join cte" +
                    "  on p.ParentId = cte.Id" +
                    ") select Id from cte;";
                var result = conn.Query<int>(q, new { Id = parentId }).ToList();
                // Visibility is checked row by row, so a visible project under a hidden folder is
                // still kept.
                return SelectOnlyVisible(result, conn);
            }
        }

        private List<int> SelectOnlyVisible(List<int> ids, System.Data.IDbConnection conn)
        {
            GetColumnNames(conn);
            var q = "SELECT Id, ParentId, Number, Name, UseInLop, ImageIndex, " + isVisibleCol + " as Visibility FROM StandardProjects WHERE Id IN @Ids AND Visibility=TRUE";
            return conn.Query<StandardProject>(q, new { Ids = ids }).Select(n => n.Id).ToList();
        }

        public IEnumerable<StandardProject> GetAll()
        {
            using (var conn = mainDbProvider.NewConnection())
            {
                GetColumnNames(conn);
                var q = "SELECT Id, ParentId, Number, Name, UseInLop, ImageIndex, " + isVisibleCol + " as Visibility FROM StandardProjects WHERE Visibility=TRUE";
                return conn.Query<StandardProject>(q);
            }
        }

        public int GetFolderIdForCountry()
        {
            var location = preferencesRepository.GetPreferences().GlobalizedLocation.ToUpper();
            var project = GetProjectByNumber(location);
            // When no visible project has that number, the result is default(int), i.e. 0.
            return project?.Id ?? default;
        }

        public StandardProject GetProject(int id)
        {
            using (var conn = mainDbProvider.NewConnection())
            {
                GetColumnNames(conn);
                // Null when the id is absent or the project is hidden.
                var q = "SELECT Id, ParentId, Number, Name, UseInLop, ImageIndex, " + isVisibleCol + " as Visibility FROM StandardProjects WHERE Id = @Id AND Visibility=TRUE";
                return conn.QueryFirstOrDefault<StandardProject>(q, new { Id = id });
            }
        }

        private StandardProject GetProjectByNumber(string number)
        {
            using (var conn = mainDbProvider.NewConnection())
            {
                GetColumnNames(conn);
                var q = "SELECT Id, ParentId, Number, Name, UseInLop, ImageIndex, " + isVisibleCol + " as Visibility FROM StandardProjects WHERE Number = @Number AND Visibility=TRUE";
                return conn.QueryFirstOrDefault<StandardProject>(q, new { Number = number });
            }
        }

        private void GetColumnNames(System.Data.IDbConnection conn)
        {
            if (isVisibleCol is null)
            {
                isVisibleCol = tableInfoHelper.GetLocalizedColumnName(conn, "StandardProjects", "IsVisible", LocalizationType.Location);
            }
        }
    }
}
