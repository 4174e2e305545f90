using System;
using System.Data;
using System.Data.RMSQLite;
using FluentMigrator.Runner;
using FluentMigrator.Runner.Initialization;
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
            var conn = new SQLiteConnection(connectionString);
            return conn;
        }
        public void MigrateUp()
        {
            var announcer = new FluentMigrator.Runner.Announcers.ConsoleAnnouncer();
            var factory = new FluentMigrator.Runner.Processors.SQLite.SQLiteProcessorFactory();
            var options = new FluentMigrator.Runner.Processors.ProcessorOptions();

            // Runs every migration in this assembly that is not yet applied to the user database,
            // using the same connection string as normal access.
            using (var processor = factory.Create(connectionString, announcer, options))
            {
                var runnerContext = new RunnerContext(announcer);
                // The type only picks the assembly; all migrations in it are found.
                var runner = new MigrationRunner(typeof(AddSchemeSymbolToStructures).Assembly, runnerContext, processor);
                runner.MigrateUp();
            }
        }
    }
}
