/*
 * Reads units from the main database as id and name pairs, naming each unit by a localized column
 * when one has a value and by its unit code otherwise. Both queries first resolve that column
 * through the table info helper and cache it in nameCol, so the lookup runs at most once per
 * repository instance.
 */
using System.Collections.Generic;
using System.Data;
using Dapper;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Entities.Models.MainDB;

namespace QuaraVel.Infrastructure.DataAccess.MainDbRepos
{
    public class UnitRepository
    {
        private readonly MainDbProvider mainDbProvider;
        private readonly TableInfoHelper tableInfoHelper;
        /// <summary>
        /// Name of the localized name column in Units. It stays null until the first query resolves
        /// it and is then reused.
        /// </summary>
        private string nameCol;

        public UnitRepository(MainDbProvider mainDbProvider, TableInfoHelper tableInfoHelper)
        {
            this.mainDbProvider = mainDbProvider;
            this.tableInfoHelper = tableInfoHelper;
        }

        public Dictionary<string, string> GetUnits()
        {
            var result = new Dictionary<string, string>();

            foreach (var item in GetUnitList())
            {
                // Add throws if two rows share an Id, so the unit codes in Units are expected to
                // be unique.
                result.Add(item.Id, item.Name);
            }

            return result;
        }

        private void GetColumnNames(IDbConnection conn)
        {
            // The null check keeps later calls from asking the helper again.
            if (this.nameCol == null)
            {
                this.nameCol = this.tableInfoHelper.GetLocalizedColumnName(conn, "Units", "Unit", LocalizationType.Table);
            }
        }

        public Unit GetUnit(string id)
        {
            using (var conn = this.mainDbProvider.NewConnection())
            {
                this.GetColumnNames(conn);
                // COALESCE falls back to the unit code when the localized name is null, so a unit
                // with no translation is named by its own code.
                var sql = "SELECT Unit as Id, COALESCE(" + nameCol + ", Unit) as Name FROM Units WHERE Unit = @Id";
                var param = new { Id = id };
                var query = conn.QueryFirstOrDefault<Unit>(sql, param);
                if (query == null)
                {
                    // A missing unit yields a Unit whose Id is "Not found" and whose Name is
                    // unset, instead of null.
                    return new Unit { Id = "Not found" };
                }
                else
                {
                    return query;
                }
            }
        }

        private IEnumerable<Unit> GetUnitList()
        {
            using (var conn = this.mainDbProvider.NewConnection())
            {
                this.GetColumnNames(conn);
                var sql = "SELECT Unit as Id, COALESCE(" + nameCol + ", Unit) as Name FROM Units";
                return conn.Query<Unit>(sql);
            }
        }
    }
}
