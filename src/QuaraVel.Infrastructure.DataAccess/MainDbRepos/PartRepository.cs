/*
 * Reads parts from the Parts table with names, codes, supplier names and units in the current
 * language or location, both for plain lookups and for a part selection dialog. Each method opens
 * its own connection, calls GetColumnNames to resolve and cache the localized column names, and
 * then splices those names into the SQL text. Every query keeps only rows whose location-specific
 * visibility flag is true, so a hidden part looks the same as a missing one.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Entities.Models.MainDB;
using Part = QuaraVel.Core.Entities.Models.MainDB.Part;

namespace QuaraVel.Infrastructure.DataAccess.MainDbRepos
{
    public class PartRepository
    {
        private readonly MainDbProvider mainDbProvider;
        private readonly TableInfoHelper tableInfoHelper;
        private string nameCol;
        private string codeCol;
        private string isVisibleCol;
        private string supplierCol;
        private string unitCol;

        public PartRepository(MainDbProvider mainDbProvider, TableInfoHelper tableInfoHelper)
        {
            this.mainDbProvider = mainDbProvider;
            this.tableInfoHelper = tableInfoHelper;
        }

        /// <summary>
        /// Name and Unit follow the UI language, while Code, IsVisible and the supplier name follow
        /// the location. Each name is resolved only while its field is still null, so it is looked
        /// up once per instance and reused afterwards.
        /// </summary>
        private void GetColumnNames(System.Data.IDbConnection conn)
        {
            if (nameCol is null)
            {
                nameCol = tableInfoHelper.GetLocalizedColumnName(conn, "Parts", "Name");
            }

            if (codeCol is null)
            {
                codeCol = tableInfoHelper.GetLocalizedColumnName(conn, "Parts", "Code", LocalizationType.Location);
            }

            if (isVisibleCol is null)
            {
                isVisibleCol = tableInfoHelper.GetLocalizedColumnName(conn, "Parts", "IsVisible", LocalizationType.Location);
            }

            if (supplierCol is null)
            {
                supplierCol = tableInfoHelper.GetLocalizedColumnName(conn, "Suppliers", "Supplier", LocalizationType.Location);
            }

            if (unitCol is null)
            {
                unitCol = tableInfoHelper.GetLocalizedColumnName(conn, "Units", "Unit");
            }
        }

        public List<Part> GetAll()
        {
            using (var conn = mainDbProvider.NewConnection())
            {
                GetColumnNames(conn);
                // The chosen visibility column is aliased as Visibility, and the WHERE clause
                // filters on that alias.
                var q = "SELECT HeadingId, CategoryId, Id, COALESCE(" + nameCol + ", Name) as Name, COALESCE(" + codeCol + ", Code) as Code, SupplierId, UnitId, Weight, " + isVisibleCol + " as Visibility FROM Parts WHERE Visibility=TRUE";
                return conn.Query<Part>(q).ToList();
            }
        }

        public Part Get(string id)
        {
            using (var conn = mainDbProvider.NewConnection())
            {
                GetColumnNames(conn);
                var q = "SELECT HeadingId, CategoryId, Id, COALESCE(" + nameCol + ", Name) as Name, COALESCE(" + codeCol + ", Code) as Code, SupplierId, UnitId, Weight, " + isVisibleCol + " as Visibility FROM Parts WHERE Id = @Id AND Visibility=TRUE";
                // Null when the id is absent or the part is hidden.
                return conn.QueryFirstOrDefault<Part>(q, new { Id = id });
            }
        }

        public IEnumerable<PartDialogDTO> Get(List<string> ids)
        {
            using (var conn = mainDbProvider.NewConnection())
            {
                GetColumnNames(conn);
                var q = @"SELECT CategoryId as IdGroup, Id as ID, COALESCE(p." + nameCol + ", p.Name) as LongName, COALESCE(p." + codeCol + ", p.Code) as Code, COALESCE(s." + supplierCol + ", s.Supplier) as Manufacturer, COALESCE(u." + unitCol + ", u.Unit) as Unit, Weight as Weight, p." + nameCol + " is NULL as LongNameTranslationMissed, " + isVisibleCol + " as Visibility, TRUE as IsEnabledToSelect FROM Parts p LEFT JOIN Suppliers s ON p.SupplierId = s.Supplier LEFT JOIN Units u ON p.UnitId = u.Unit WHERE Visibility=TRUE AND ID IN @Ids ORDER BY ID";
                // Double quotes are stripped from each id before the IN list is built, e.g.
                // "\"P1\"" becomes "P1". The LEFT JOINs keep parts that have no matching supplier
                // or unit, leaving Manufacturer or Unit null. LongNameTranslationMissed is true
                // when the part's localized name cell is null, and every returned row is marked
                // selectable.
                return conn.Query<PartDialogDTO>(q, new { Ids = ids.Select(s => s.Replace("\"", "")).ToList() });
            }
        }

        public IEnumerable<PartDialogDTO> Query(string searchQuery, IEnumerable<string> selectedIds, IEnumerable<int> categories)
        {
            // The backslash is doubled first so that the backslashes then added before _ and % are
            // not doubled again. This makes user-typed wildcards match literally under ESCAPE '\'.
            // Example: "a_b%" becomes "A\_B\%" and is searched as "%A\_B\%%". A null search
            // becomes empty, giving the pattern "%%".
            var query = searchQuery?.Replace(@"\", @"\\").Replace("_", "\\_").Replace("%", "\\%").ToUpper() ?? string.Empty;
            using (var conn = mainDbProvider.NewConnection())
            {
                GetColumnNames(conn);
                // A part matches when its id, localized name, code or manufacturer contains the
                // upper-cased text and its category is in categories. Parts already in selectedIds
                // are still returned, but with IsEnabledToSelect false.
                var q = "SELECT CategoryId as IdGroup, Id as ID, COALESCE(p." + nameCol + ", p.Name) as LongName, COALESCE(p." + codeCol + ", p.Code) as Code, COALESCE(s." + supplierCol + ", s.Supplier) as Manufacturer, COALESCE(u." + unitCol + ", u.Unit) as Unit, Weight as Weight, p." + nameCol + " is NULL as LongNameTranslationMissed, " + isVisibleCol + " as Visibility, Id not in @Ids as IsEnabledToSelect FROM Parts p LEFT JOIN Suppliers s ON p.SupplierId = s.Supplier LEFT JOIN Units u ON p.UnitId = u.Unit WHERE Visibility=TRUE AND IdGroup in @Categories AND (TOUPPER(ID) LIKE @SearchQuery ESCAPE '\\' OR TOUPPER(LongName) LIKE @SearchQuery ESCAPE '\\' OR TOUPPER(Code) LIKE @SearchQuery ESCAPE '\\' OR TOUPPER(Manufacturer) LIKE @SearchQuery ESCAPE '\\') ORDER BY ID";
                return conn.Query<PartDialogDTO>(q, new { SearchQuery = "%" + query + "%", Ids = selectedIds, Categories = categories });
            }
        }
    }
}
