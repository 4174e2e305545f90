using System.Linq;
using Dapper;
using QuaraVel.Core.Entities;
using QuaraVel.Infrastructure.DAL;

namespace QuaraVel.Infrastructure.Repositories
{
    public class TableInfoRepository
    {
        private readonly QuaraVelDbContext context;

        public TableInfoRepository(QuaraVelDbContext context)
        {
            this.context = context;
        }

        public void AddSchemeSymbolColumnIfNotExists()
        {
            const string tableName = "Structures";
            const string columnName = "SchemeSymbol";

            // The early return keeps repeated calls harmless, since adding an existing column
            // makes SQLite raise a duplicate-column error.
            if (TableHasColumn(tableName, columnName))
                return;
            using (var connection = this.context.NewConnectionToUserDb())
            {
                // SQLite accepts an added NOT NULL column only with a non-null default, which
                // existing rows then receive.
                string query = $"ALTER TABLE {tableName} ADD COLUMN {columnName} TEXT NOT NULL DEFAULT 'defaultBlock'";
                connection.Execute(query);
            }
        }

        private bool TableHasColumn(string tableName, string columnName)
        {
            using (var connection = this.context.NewConnectionToUserDb())
            {
                var columns = connection.Query<ColumnInfo>($"PRAGMA table_info({tableName})");
                // Name matching here is exact and case-sensitive.
                return columns.Any(c => c.Name == columnName);
            }
        }
    }
}
