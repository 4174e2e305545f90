/*
 * Opens SQLite connections to the main database file at the environment's path and registers two
 * custom SQLite functions. The constructor throws FileNotFoundException when the file is missing,
 * records the file's last write time as DataBaseVersion, and registers the functions.
 * NewConnection rechecks that the file exists on every call.
 */
using System.Data.SQLite;
using System;
using System.IO;
using QuaraVel.Core.Entities;

namespace QuaraVel.Infrastructure.DataAccess
{
    public class MainDbProvider
    {
        private readonly string filePath;
        private readonly string connectionString;

        public string DataBaseVersion { get; private set; }

        [SQLiteFunction(Name = "TOUPPER", Arguments = 1, FuncType = FunctionType.Scalar)]
        public class ToUpper : SQLiteFunction
        {
            public override object Invoke(object[] args)
            {
                // Converts with the current culture's upper-casing rules.
                return args[0].ToString().ToUpper();
            }
        }

        [SQLiteFunction(Name = "COLLATION_CASE_INSENSITIVE", FuncType = FunctionType.Collation)]
        private class CollationCaseInsensitive : SQLiteFunction
        {
            public override int Compare(string param1, string param2)
            {
                // The true argument makes the comparison ignore case, using the current culture.
                return string.Compare(param1, param2, true);
            }
        }

        public MainDbProvider(IRuntimeEnvironment environment)
        {
            filePath = environment.MainDbFilePath;
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException();
            }
            // Formatted as a short date in the current culture, so the same file shows different
            // text on different locales.
            DataBaseVersion = File.GetLastWriteTime(filePath).ToString("d");

            connectionString = "Data Source=" + filePath + ";Version=3;";
            //Register TOUPPER SQLite function.
            SQLiteFunction.RegisterFunction(typeof(ToUpper));
            SQLiteFunction.RegisterFunction(typeof(CollationCaseInsensitive));
        }
        public System.Data.IDbConnection NewConnection()
        {
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException();
            }

            // Returned unopened; the caller opens and disposes it.
            return new SQLiteConnection(connectionString);
        }
    }
}
