/*
 * Reads and writes the Parts table of the user database through Dapper, opening a fresh connection
 * from UserDbProvider on every call. Lookups return Part rows or a search projection shaped for
 * PartDialogDTO. The two write methods run row-by-row inserts inside one transaction, so a failure
 * leaves the table unchanged.
 */
using System.Collections.Generic;
using System.Data;
using Dapper;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Entities.Models.UserDB;
using Part = QuaraVel.Core.Entities.Models.UserDB.Part;

namespace QuaraVel.Infrastructure.DataAccess.UserDbRepos
{
    public class PartRepository
    {
        private readonly UserDbProvider userDbProvider;

        public PartRepository(
            UserDbProvider userDbProvider)
        {
            this.userDbProvider = userDbProvider;
        }

        public Part Get(string id)
        {
            using (IDbConnection connection = userDbProvider.NewConnection())
            {
                var sqlQuery = "SELECT * FROM Parts WHERE Id = @Id";
                // Returns null when no row has the id.
                return connection.QueryFirstOrDefault<Part>(sqlQuery, new { Id = id });
            }
        }

        public IEnumerable<Part> GetAll()
        {
            using (IDbConnection connection = userDbProvider.NewConnection())
            {
                var sqlQuery = "SELECT * FROM Parts";
                // Dapper buffers the rows by default, so the result is complete before the
                // connection is disposed.
                return connection.Query<Part>(sqlQuery);
            }
        }

        /// <summary>
        /// Runs a case-insensitive substring search over id, long name, code and manufacturer. Each
        /// row also reports whether its id is outside selectedIds.
        /// </summary>
        public IEnumerable<PartDialogDTO> Query(string searchQuery, IEnumerable<string> selectedIds)
        {
            // The backslash is escaped first so the escapes added for _ and % are not doubled, and
            // those wildcards then match literally. For example, "a_b" becomes the pattern
            // "%A\_B%", and a null query becomes "%%".
            var searchQueryPat = searchQuery?
                .Replace("\\", "\\\\")
                .Replace("_", "\\_")
                .Replace("%", "\\%")
                .ToUpper() ?? string.Empty;

            using (IDbConnection connection = userDbProvider.NewConnection())
            {
                var sqlQuery = "SELECT Id as ID, LongName as LongName, Code as Code, Supplier as Manufacturer, Unit as Unit, Weight as Weight, FALSE as LongNameTranslationMissed, TRUE as IsUserPart, Id not in @Ids as IsEnabledToSelect FROM Parts WHERE TOUPPER(ID) LIKE @SearchQuery ESCAPE '\\' OR TOUPPER(LongName) LIKE @SearchQuery ESCAPE '\\' OR TOUPPER(Code) LIKE @SearchQuery ESCAPE '\\' OR TOUPPER(Manufacturer) LIKE @SearchQuery ESCAPE '\\'";
                // Dapper expands the Ids sequence into a parameter list for the IN test.
                return connection.Query<PartDialogDTO>(sqlQuery, new { SearchQuery = $"%{searchQueryPat}%", Ids = selectedIds });
            }
        }

        /// <summary>
        /// Empties the table and inserts the given parts as one transaction; an empty sequence
        /// leaves the table empty. The connection is opened explicitly because BeginTransaction
        /// needs an open connection.
        /// </summary>
        public void ReplaceAll(IEnumerable<Part> parts)
        {
            using (IDbConnection connection = userDbProvider.NewConnection())
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {
                        var sqlQueryClear = "DELETE FROM Parts";
                        connection.Execute(sqlQueryClear, transaction);

                        var sqlQueryInsert = "INSERT INTO Parts (Id, LongName, Code, Supplier, Unit, Weight, HeadingId, UseInLop) VALUES (@Id, @LongName, @Code, @Supplier, @Unit, @Weight, @HeadingId, @UseInLop)";

                        foreach (var part in parts)
                        {
                            connection.Execute(sqlQueryInsert, part, transaction);
                        }

                        transaction.Commit();
                    }
                    catch
                    {
                        // Rollback restores the rows deleted above before the exception is
                        // rethrown.
                        transaction.Rollback();
                        throw;
                    }
                }
            }
        }

        public void Insert(IEnumerable<Part> parts)
        {
            using (IDbConnection connection = userDbProvider.NewConnection())
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {
                        // INSERT OR IGNORE skips any row that breaks a table constraint, such as a
                        // duplicate key, instead of failing the batch.
                        var sqlQueryInserIgnore = "INSERT or IGNORE INTO Parts (Id, LongName, Code, Supplier, Unit, Weight, HeadingId, UseInLop) VALUES (@Id, @LongName, @Code, @Supplier, @Unit, @Weight, @HeadingId, @UseInLop)";

                        foreach (var part in parts)
                        {
                            connection.Execute(sqlQueryInserIgnore, part, transaction);
                        }

                        transaction.Commit();
                    }
                    catch
                    {
                        transaction.Rollback();
                        throw;
                    }
                }
            }
        }
    }
}
