/*
 * Decides which column of a DataTable to read for the current culture or location and reads cell
 * values with fallback to the base column. TryGetLocalizedColumnName only builds candidate names
 * and checks that they exist; the two getters first check that the base column exists with the
 * expected type, then fall back per row when the localized cell is empty or null. Preferences are
 * fetched on every call, so a change applies from the next lookup.
 */
using System;
using System.Data;
using QuaraVel.Core.Entities;

namespace QuaraVel.Infrastructure.Repositories
{
    public class LocalizedDataRowRepository : ILocalizedDataRowRepository
    {
        private readonly IPreferencesRepository preferencesRepository;
        public LocalizedDataRowRepository(IPreferencesRepository preferencesRepository)
        {
            this.preferencesRepository = preferencesRepository;
        }
        public string GetLocalizedValueString(DataRow row, string defaultColumnName)
        {
            // A plain Exception is thrown when the row has no table, the name is blank, the column
            // is missing or it is not a string column.
            if (row.Table == null || string.IsNullOrWhiteSpace(defaultColumnName) || !row.Table.Columns.Contains(defaultColumnName) || row.Table.Columns[defaultColumnName].DataType != Type.GetType("System.String"))
            {

                throw new Exception();
            }
            // String values always resolve by culture (Terms), never by location.
            var columnName = TryGetLocalizedColumnName(defaultColumnName, row.Table, LocalizationType.Terms);
            // A whitespace-only localized cell counts as empty and the base column is returned
            // instead.
            if (string.IsNullOrWhiteSpace(row.Field<string>(columnName)))
            {
                return row.Field<string>(defaultColumnName);
            }
            return row.Field<string>(columnName);
        }

        public double GetLocalizedValueDouble(DataRow row, string defaultColumnName, LocalizationType localizationType)
        {
            if (row.Table == null || string.IsNullOrWhiteSpace(defaultColumnName) || !row.Table.Columns.Contains(defaultColumnName) || row.Table.Columns[defaultColumnName].DataType != Type.GetType("System.Double"))
            {

                throw new Exception();
            }
            var columnName = TryGetLocalizedColumnName(defaultColumnName, row.Table, localizationType);
            var localizedValue = row.Field<double?>(columnName);
            // A null localized cell falls back to the base value; if that is also null,
            // Field<double> throws.
            return localizedValue ?? row.Field<double>(defaultColumnName);
        }

        public string TryGetLocalizedColumnName(string defaultColumnName, DataTable table, LocalizationType localizationType)
        {
            var preferences = preferencesRepository.GetPreferences();
            // For Terms the suffix is the two-letter culture: "heading" with English gives
            // "heading_en" if that column exists. Russian always uses the base column.
            if (localizationType == LocalizationType.Terms)
            {
                const string ruCultureISOName = "ru";
                var cultureInfoTwoLetterISOName = preferences.Culture.TwoLetterISOLanguageName;
                var localizedColumnName = defaultColumnName + "_" + cultureInfoTwoLetterISOName;
                if (cultureInfoTwoLetterISOName == ruCultureISOName || !table.Columns.Contains(localizedColumnName))
                {
                    return defaultColumnName;
                }
                return defaultColumnName + "_" + cultureInfoTwoLetterISOName;
            }
            // For other types the location suffix is tried first, then the globalized location,
            // then the base name.
            var preferencesLocation = defaultColumnName + "_" + preferences.Location;
            if (table.Columns.Contains(preferencesLocation))
            {
                return preferencesLocation;
            }
            preferencesLocation = defaultColumnName + "_" + preferences.GlobalizedLocation;
            if (table.Columns.Contains(preferencesLocation))
            {
                return preferencesLocation;
            }
            return defaultColumnName;
        }
    }
}
