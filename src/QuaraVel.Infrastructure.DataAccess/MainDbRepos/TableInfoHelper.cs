using Dapper;
using QuaraVel.Core.Entities;
using System.Data;

namespace QuaraVel.Infrastructure.DataAccess.MainDbRepos
{
    public class TableInfoHelper
    {
        private readonly Preferences preferences;

        public TableInfoHelper(IPreferencesRepository preferencesRepository)
        {
            preferences = preferencesRepository.GetPreferences();
        }

        public string GetLocalizedColumnName(IDbConnection connection, string tableName, string defaultColumnName, LocalizationType localizationType = LocalizationType.Lang)
        {
            if (localizationType == LocalizationType.Lang)
            {
                var lang = preferences.Culture.TwoLetterISOLanguageName;
                var localizedColumnName = defaultColumnName + "_" + lang;
                // Example: for culture en and column Name, Name_en is used if the table has it,
                // otherwise Name. For ru, the plain column is returned without checking the table.
                if (lang == "ru" || !TableHasColumn(connection, tableName, localizedColumnName))
                {
                    return defaultColumnName;
                }

                return localizedColumnName;
            }
            else
            {
                // Location mode tries the Location suffix first, then the GlobalizedLocation
                // suffix, then the plain name, checking each suffixed name against the table.
                var locatedColumnName = defaultColumnName + "_" + preferences.Location;
                if (TableHasColumn(connection, tableName, locatedColumnName))
                {
                    return locatedColumnName;
                }

                locatedColumnName = defaultColumnName + "_" + preferences.GlobalizedLocation;
                if (TableHasColumn(connection, tableName, locatedColumnName))
                {
                    return locatedColumnName;
                }

                return defaultColumnName;
            }
        }

        private bool TableHasColumn(IDbConnection connection, string tableName, string columnName)
        {
            var query = "SELECT count() FROM pragma_table_info(@TableName) WHERE name=@ColumnName;";
            var res = connection.QueryFirstOrDefault<int>(query, new { TableName = tableName, ColumnName = columnName });
            // The count is 1 when a column of that name exists and 0 otherwise.
            return res == 1;
        }
    }
}
