/*
 * Reads category rows from the main database, both for browsing the category tree and for checking
 * the UseInLop flag of a part's category. Every category query first calls GetColumnNames. That
 * method looks up the localized Name and IsVisible column names once per repository instance and
 * caches them in fields. The SQL is then built by concatenating those names, and COALESCE falls
 * back to the base Name column when the localized value is NULL. Each method gets its connection
 * from MainDbProvider and disposes it before returning.
 */
using Dapper;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Entities.Models.MainDB;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace QuaraVel.Infrastructure.DataAccess.MainDbRepos
{
    public class CategoryRepository
    {
        private readonly MainDbProvider mainDbProvider;
        private readonly TableInfoHelper tableInfoHelper;

        /// <summary>
        /// These hold the cached localized column names. Null means they are not resolved yet, so
        /// the first query fills them and later queries reuse them.
        /// </summary>
        private string nameCol = null;
        private string isVisibleCol = null;

        public CategoryRepository(MainDbProvider mainDbProvider, TableInfoHelper tableInfoHelper)
        {
            this.mainDbProvider = mainDbProvider;
            this.tableInfoHelper = tableInfoHelper;
        }

        public IEnumerable<Category> GetSubcategories(int id)
        {
            using (IDbConnection conn = mainDbProvider.NewConnection())
            {
                // This must run before the SQL string is built. Otherwise the concatenation below
                // would insert empty strings where the column names belong.
                GetColumnNames(conn);

                var sql = "SELECT Id as Id, ParentId as ParentId, COALESCE(" + nameCol + ", Name) as Name, UseInLop as UseInLop, " + isVisibleCol + " as Visibility FROM Categories WHERE ParentId = @Id AND Visibility=TRUE";
                // ToList copies the rows into a list before the connection is disposed.
                return conn.Query<Category>(sql, new { Id = id }).ToList();
            }
        }

        public IEnumerable<Category> GetNestedSubcategories(int folderId)
        {
            using (IDbConnection conn = mainDbProvider.NewConnection())
            {
                GetColumnNames(conn);

                // This is a recursive CTE. The anchor selects the visible direct children of
                // folderId. Each UNION ALL pass then adds Categories rows whose ParentId is an Id
                // already collected, so descendants at every depth are returned. For example, with
                // 2 under 1 and 3 under 2, folderId 1 yields 2 and 3.
                var build = new StringBuilder();
                build.AppendLine("WITH RECURSIVE DirectoryCTE AS (");
                build.AppendLine("SELECT Id, ParentId, COALESCE(" + nameCol + ", Name) as Name, UseInLop, " + isVisibleCol + " as Visibility FROM Categories WHERE ParentId = @Id AND Visibility=TRUE");
                build.AppendLine("UNION ALL");
                build.AppendLine("SELECT t.Id, t.ParentId, COALESCE(t." + nameCol + ", t.Name) as Name, t.UseInLop, t." + isVisibleCol + " as Visibility2 FROM Categories t INNER JOIN DirectoryCTE cte ON t.ParentId = cte.Id AND Visibility2=TRUE ) SELECT * FROM DirectoryCTE;");
                var sql = build.ToString();

                return conn.Query<Category>(sql, new { Id = folderId });
            }
        }

        public bool IsPartUsedInListOfPoles(string partId)
        {
            // A null, empty or whitespace id returns false without opening a connection.
            if (string.IsNullOrWhiteSpace(partId)) return false;

            using (IDbConnection conn = mainDbProvider.NewConnection())
            {
                var sql = @"SELECT c.UseInLop FROM Parts p INNER JOIN Categories c ON p.CategoryId = c.Id WHERE p.Id = @PartId;";
                // QuerySingleOrDefault<bool> gives false when no row matches the part id, and
                // Dapper throws if more than one row comes back.
                return conn.QuerySingleOrDefault<bool>(sql, new { PartId = partId });
            }
        }

        /// <summary>
        /// Returns the visible category with this Id, or null when none matches.
        /// </summary>
        private Category GetCategory(int id)
        {
            using (IDbConnection conn = mainDbProvider.NewConnection())
            {
                GetColumnNames(conn);
                
                var sql = "SELECT Id as Id, ParentId as ParentId, COALESCE(" + nameCol + ", Name) as Name, UseInLop as UseInLop, " + isVisibleCol + " as Visibility FROM Categories WHERE Id = @Id AND Visibility=TRUE";
                return conn.QueryFirstOrDefault<Category>(sql, new { Id = id });
            }
        }

        private void GetColumnNames(IDbConnection conn)
        {
            // Each column name is looked up only while its field is null, using the connection
            // passed in by the calling query.
            if (nameCol == null) nameCol = tableInfoHelper.GetLocalizedColumnName(conn, "Categories", "Name", LocalizationType.Default);
            if (isVisibleCol == null) isVisibleCol = tableInfoHelper.GetLocalizedColumnName(conn, "Categories", "IsVisible", LocalizationType.ZeroOne);
        }
    }
}
