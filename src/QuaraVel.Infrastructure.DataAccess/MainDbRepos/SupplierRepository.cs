/*
 * Looks up suppliers in the Suppliers table, where the Supplier column serves as the id and a
 * location-specific column may hold a display name. GetColumnNames resolves that column once per
 * instance. Queries fall back to the Supplier value when the localized cell is null, so a supplier
 * without a local name is shown by its id.
 */
using Dapper;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Entities.Models.MainDB;
using System.Linq;
using System.Collections.Generic;

namespace QuaraVel.Infrastructure.DataAccess.MainDbRepos
{
    public class SupplierRepository
    {
        private readonly MainDbProvider mainDbProvider;
        private readonly TableInfoHelper tableInfoHelper;
        private string nameCol;

        public SupplierRepository(MainDbProvider mainDbProvider, TableInfoHelper tableInfoHelper)
        {
            this.mainDbProvider = mainDbProvider;
            this.tableInfoHelper = tableInfoHelper;
        }

        private void GetColumnNames(System.Data.IDbConnection conn)
        {
            if (nameCol is null)
            {
                nameCol = tableInfoHelper.GetLocalizedColumnName(conn, "Suppliers", "Supplier", LocalizationType.Location);
            }
        }

        public Supplier GetSupplier(string id)
        {
            using (var conn = mainDbProvider.NewConnection())
            {
                GetColumnNames(conn);
                var q = "SELECT Supplier as Id, COALESCE(" + nameCol + ", Supplier) as Name FROM Suppliers WHERE Supplier = @Id";
                var supplier = conn.QueryFirstOrDefault<Supplier>(q, new { Id = id });
                // An unknown id never yields null. Callers instead get a placeholder whose Id is
                // the text "Not found" and whose Name is empty.
                if (!(supplier is null))
                {
                    return supplier;
                }
                else
                {
                    return new Supplier() { Id = "Not found", Name = string.Empty };
                }
            }
        }

        private IEnumerable<Supplier> GetAllSuppliers()
        {
            using (var conn = mainDbProvider.NewConnection())
            {
                GetColumnNames(conn);
                var q = "SELECT Supplier as Id, COALESCE(" + nameCol + ", Supplier) as Name FROM Suppliers";
                return conn.Query<Supplier>(q);
            }
        }

        public List<string> GetSuppliers()
        {
            // Only the display names are returned, in the order the database yields the rows.
            return GetAllSuppliers().Select(n => n.Name).ToList();
        }
    }
}
