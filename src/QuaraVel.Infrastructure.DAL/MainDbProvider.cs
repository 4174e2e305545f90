/*
 * Opens connections to the main SQLite database file named by the runtime environment. The
 * constructor checks that the file exists, takes a version string from its last write time and
 * registers custom SQL functions. NewConnection checks the file again and returns a new, unopened
 * connection that the caller opens and disposes.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using QuaraVel.Core.Entities;

namespace QuaraVel.Infrastructure.DAL
{
    /// <summary>
    ///     Предоставляет доступ к Базам данных
    /// </summary>
    public class MainDbProvider
    {
        private readonly string connectionString;
        private readonly string filePath;

        public MainDbProvider(IRuntimeEnvironment environment)
        {
            filePath = environment.MainDbFilePath;
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException();
            }

            // This uses the short date pattern of the current culture, so the text varies by
            // locale.
            DataBaseVersion = File.GetLastWriteTime(filePath).ToString("d");
            connectionString = @"Data Source=" + filePath + ";Version=3;";
            SQLiteFunction.RegisterFunction(typeof(ToUpper));
            SQLiteFunction.RegisterFunction(typeof(CollationCaseInsensitive));
        }

        public string DataBaseVersion { get; private set; }

        public IDbConnection NewConnection()
        {
            // The file is checked again because SQLite would otherwise create a new empty file at
            // this path when the connection opens.
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException();
            }

            return new SQLiteConnection(connectionString);
        }

        #region Вспомогательные классы

        [SQLiteFunction(Name = "TOUPPER", Arguments = 1, FuncType = FunctionType.Scalar)]
        public class ToUpper : SQLiteFunction
        {
            public override object Invoke(object[] args)
            {
                return args[0].ToString().ToUpper();
            }
        }

        [SQLiteFunction(Name = "COLLATION_CASE_INSENSITIVE", FuncType = FunctionType.Collation)]
        private class CollationCaseInsensitive : SQLiteFunction
        {
            public override int Compare(string param1, string param2)
            {
                // The comparison ignores case and follows the culture: "abc" against "ABC" returns
                // 0, so they sort as equal under COLLATE COLLATION_CASE_INSENSITIVE.
                return string.Compare(param1, param2, true);
            }
        }

        #endregion
    }
}
