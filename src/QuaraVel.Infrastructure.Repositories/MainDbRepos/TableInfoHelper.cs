using System.Data;
using Dapper;
using QuaraVel.Core.Entities;

namespace QuaraVel.Infrastructure.Repositories.MainDbRepos;

public class TableInfoHelper
{
    private readonly Preferences preferences;

    public TableInfoHelper(IPreferencesRepository preferencesRepository)
    {
        preferences = preferencesRepository.GetPreferences();
    }

    /// <summary>
    /// Возвращает название колонки (с учетом локализации), имеющей указанное значение
    /// </summary>
    public string GetLocalizedColumnName(IDbConnection connection, string tableName, string defaultColumnName, LocalizationType localizationType = LocalizationType.Interface)
    {
        if (localizationType == LocalizationType.Interface)
        {
            var language = preferences.Culture.TwoLetterISOLanguageName;
            var column = $"{defaultColumnName}_{language}";
            // Russian skips the lookup and keeps the default column; for example, Name with
            // language de becomes Name_de only if the table has that column.
            if (language == "ru" || !TableHasColumn(connection, tableName, column))
            {
                return defaultColumnName;
            }
            return column;
        }
        else
        {
            // Location variants are tried first by Location, then by GlobalizedLocation, and fall
            // back to the plain name when neither column exists.
            var column = $"{defaultColumnName}_{preferences.Location}";
            if (TableHasColumn(connection, tableName, column))
            {
                return column;
            }
            column = $"{defaultColumnName}_{preferences.GlobalizedLocation}";
            if (TableHasColumn(connection, tableName, column))
            {
                return column;
            }
            return defaultColumnName;
        }
    }

    private bool TableHasColumn(IDbConnection connection, string tableName, string columnName)
    {
        const string query = "SELECT count() FROM pragma_table_info(@TableName) WHERE name=@ColumnName;";
        var parameters = new
        {
            TableName = tableName,
            ColumnName = columnName
        };
        // A column name occurs at most once per table, so a count of 1 means present and 0 means
        // absent.
        return connection.QueryFirstOrDefault<int>(query, parameters) == 1;
    }
}
