using System;
using System.Data;
using System.Data.SQLite;
using FluentMigrator.Runner;
using Microsoft.Extensions.DependencyInjection;
using QuaraVel.Core.Entities;

namespace QuaraVel.Infrastructure.DataAccess
{
    /// <summary>
    /// The path is read once from preferences when constructed; later changes to the preferences do
    /// not move an existing provider.
    /// </summary>
    public class UserDbProvider
    {
        private readonly string filePath;
        private readonly string connectionString;
        public UserDbProvider(IPreferencesRepository preferencesRepository)
        {
            filePath = preferencesRepository.GetPreferences().UserDBFile;
            connectionString = "Data Source=" + filePath + ";Version=3;";
        }
        public IDbConnection NewConnection()
        {
            if (!System.IO.File.Exists(filePath))
            {
                // Missing user database is reported with a localized message and the path.
                throw new System.IO.FileNotFoundException(Resources.Res_Strings.err_userdbFileNotFound, filePath);
            }
            return new SQLiteConnection(connectionString);
        }
        public void MigrateUp()
        {
            // Runs every migration in this assembly that is not yet applied to the user database,
            // using the same connection string as normal access.
            // The type only picks the assembly; all migrations in it are found.
            using (var services = new ServiceCollection().AddFluentMigratorCore()
                .ConfigureRunner(r => r.AddSQLite().WithGlobalConnectionString(connectionString).ScanIn(typeof(AddSchemeSymbolToStructures).Assembly).For.Migrations())
                .BuildServiceProvider(false))
            {
                services.GetRequiredService<IMigrationRunner>().MigrateUp();
            }
        }
    }
}
