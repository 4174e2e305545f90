/*
 * Checks that ZipFileManager extracts the main database shipped in the repository's Resources into
 * a new temp folder. It checks that a second extraction over the read-only result succeeds. It
 * checks that MainDbProvider can then open the file as SQLite with at least one schema entry.
 */
using System;
using System.IO;
using Dapper;
using QuaraVel.Application.Plugin;
using QuaraVel.Infrastructure.DataAccess;
using QuaraVel.Infrastructure.FileIO;
using Xunit;

namespace QuaraVel.Tests.FileIO
{
    public class FileIOTests
    {
        [Fact]
        public void ShippedMainDbExtractsToASQLiteFile()
        {
            var resources = AppContext.BaseDirectory; // the repository's, not the add-in fixture's copy
            while (!Directory.Exists(Path.Combine(resources, "Resources", "db"))) resources = Path.GetDirectoryName(resources);
            // The third argument is a random temp path that does not exist yet. The folder env
            // reports as MainDbFolder is created next and removed in finally.
            var env = new PluginEnvironment("AutoCAD", Path.Combine(resources, "Resources"), Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
            Directory.CreateDirectory(env.MainDbFolder);
            try
            {
                var manager = new ZipFileManager(env);
                manager.ExtractDbFile();
                manager.ExtractDbFile(); // every later start-up overwrites the read-only copy
                // The extracted file is left marked read-only.
                Assert.True(File.GetAttributes(env.MainDbFilePath).HasFlag(FileAttributes.ReadOnly));
                // Plugin opens it next through MainDbProvider.
                using (var conn = new MainDbProvider(env).NewConnection())
                    Assert.True(conn.ExecuteScalar<long>("SELECT count(*) FROM sqlite_master") > 0);
            }
            finally
            {
                // The read-only flag is cleared first, since Directory.Delete fails on read-only
                // files on Windows.
                File.SetAttributes(env.MainDbFilePath, FileAttributes.Normal);
                Directory.Delete(env.MainDbFolder, true);
            }
        }
    }
}
