/*
 * Reads heading names from the main database, using the localized Name column when its value is
 * non-NULL and the base Name otherwise. The localized column name is resolved once per instance
 * and cached. GetHeading never returns null, because it falls back to the heading with Id 0 and
 * then to a built-in placeholder. GetHeadings turns all headings into an Id-to-name dictionary.
 */
using Dapper;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Entities.Models.MainDB;
using System.Collections.Generic;
using System.Data;

namespace QuaraVel.Infrastructure.DataAccess.MainDbRepos
{
    public class HeadingRepository
    {
        private readonly MainDbProvider mainDbProvider;
        private readonly TableInfoHelper tableInfoHelper;

        private string nameCol = null;

        public HeadingRepository(MainDbProvider mainDbProvider, TableInfoHelper tableInfoHelper)
        {
            this.mainDbProvider = mainDbProvider;
            this.tableInfoHelper = tableInfoHelper;
        }

        private void GetColumnNames(IDbConnection conn)
        {
            if (nameCol == null) nameCol = tableInfoHelper.GetLocalizedColumnName(conn, "Headings", "Name", LocalizationType.Default);
        }

        public Heading GetHeading(int id)
        {
            using (IDbConnection conn = mainDbProvider.NewConnection())
            {
                GetColumnNames(conn);

                // Order is quoted with backticks because ORDER is an SQL keyword.
                var sql = "SELECT Id as Id, COALESCE(" + nameCol + ", Name) as Name, `Order` as `Order` FROM Headings WHERE Id = @Id";
                var heading = conn.QueryFirstOrDefault<Heading>(sql, new { Id = id });
                if (heading != null) return heading;

                // The same SQL runs again with Id 0, as a fallback when the requested Id has no
                // row.
                heading = conn.QueryFirstOrDefault<Heading>(sql, new { Id = 0 });
                if (heading != null) return heading;

                // This placeholder is returned when neither the requested Id nor Id 0 exists.
                return new Heading() { Id=9999999, Name="Not found", Order=9999999 };
            }
        }

        public Dictionary<int, string> GetHeadings()
        {
            var ret = new Dictionary<int, string>();
            var headings = GetAllHeadings();
            // Dictionary.Add throws ArgumentException if two headings share an Id.
            foreach (var heading in headings) { ret.Add(heading.Id, heading.Name); }
            return ret;
        }

        private IEnumerable<Heading> GetAllHeadings()
        {
            using (IDbConnection conn = mainDbProvider.NewConnection())
            {
                GetColumnNames(conn);

                var sql = "SELECT Id as Id, COALESCE(" + nameCol + ", Name) as Name, `Order` as `Order` FROM Headings";
                return conn.Query<Heading>(sql);
            }
        }
    }
}
