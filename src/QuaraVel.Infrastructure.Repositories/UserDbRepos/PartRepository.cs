/*
 * Reads and writes the Parts table of the user database through Dapper, and each method opens its
 * own connection from UserDbProvider. Get and GetAll return rows as they are stored. Query
 * searches them for the part selection dialog and flags parts that were already chosen. ReplaceAll
 * and Insert write a batch inside one transaction, so a failure leaves the table as it was.
 */
using Dapper;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Entities.Models.UserDB;
using QuaraVel.Infrastructure.DAL;
using System.Collections.Generic;
using Part = QuaraVel.Core.Entities.Models.UserDB.Part;

namespace QuaraVel.Infrastructure.Repositories.UserDbRepos
{
    public class PartRepository
    {
        private readonly UserDbProvider userDbProvider;

        public PartRepository(UserDbProvider userDbProvider)
        {
            this.userDbProvider = userDbProvider;
        }

        /// <summary>
        /// Returns null when no row has this Id.
        /// </summary>
        public Part Get(string id)
        {
            using var connection = userDbProvider.NewConnection();
            string sqlQuery = $"SELECT * FROM Parts WHERE Id = @Id";
            var parameters = new { Id = id };
            return connection.QueryFirstOrDefault<Part>(sqlQuery, parameters);
        }

        public IEnumerable<Part> GetAll()
        {
            using var connection = userDbProvider.NewConnection();
            string sqlQuery = $"SELECT * FROM Parts";
            return connection.Query<Part>(sqlQuery);
        }

        public IEnumerable<PartDialogDTO> Query(string searchQuery, IEnumerable<string> selectedIds)
        {
            using var connection = userDbProvider.NewConnection();
            // The constant columns mark every result as a user part with no missing translation.
            // IsEnabledToSelect is false for Ids in selectedIds, because Dapper expands @Ids into
            // a list of parameters.
            string sqlQuery = "SELECT Id as ID,"
                + " LongName as LongName,"
                + " Code as Code,"
                + " Supplier as Manufacturer,"
                + " Unit as Unit,"
                + " Weight as Weight,"
                + " FALSE as LongNameTranslationMissed,"
                + " TRUE as IsUserPart,"
                + " Id not in @Ids as IsEnabledToSelect"
                + " FROM Parts"
                + " WHERE TOUPPER(ID) LIKE @SearchQuery OR"
                + " TOUPPER(LongName) LIKE @SearchQuery OR"
                + " TOUPPER(Code) LIKE @SearchQuery OR"
                + " TOUPPER(Manufacturer) LIKE @SearchQuery";
            // The search text is uppercased and wrapped in percent signs, so "pipe" becomes
            // "%PIPE%" and matches anywhere in a field. searchQuery must not be null.
            var parameters = new { SearchQuery = $"%{searchQuery.ToUpper()}%", Ids = selectedIds };
            var res = connection.Query<PartDialogDTO>(sqlQuery, parameters);
            return res;
        }

        public void ReplaceAll(IEnumerable<Part> parts)
        {
            using var connection = userDbProvider.NewConnection();
            // The connection is opened by hand because BeginTransaction needs an open connection.
            connection.Open();
            using var transaction = connection.BeginTransaction();
            try
            {
                // Every row is deleted before the new parts are inserted. An empty parts sequence
                // leaves the table empty, and any failure rolls back to the old rows before the
                // exception is rethrown.
                connection.Execute("DELETE FROM Parts", transaction: transaction);
                string sqlQuery = "INSERT INTO Parts (Id, LongName, Code, Supplier, Unit, Weight, HeadingId) " +
                    "VALUES (@Id, @LongName, @Code, @Supplier, @Unit, @Weight, @HeadingId)";
                foreach (var part in parts)
                {
                    connection.Execute(sqlQuery, part, transaction);
                }
                transaction.Commit();
            }
            catch
            {
                transaction.Rollback();
                throw;
            }
        }

        public void Insert(IEnumerable<Part> parts)
        {
            using var connection = userDbProvider.NewConnection();
            connection.Open();
            using var transaction = connection.BeginTransaction();
            try
            {
                // INSERT or IGNORE skips any part that hits a constraint conflict, so the existing
                // row stays and the rest of the batch continues.
                string sqlQuery = "INSERT or IGNORE INTO Parts (Id, LongName, Code, Supplier, Unit, Weight, HeadingId) " +
                    "VALUES (@Id, @LongName, @Code, @Supplier, @Unit, @Weight, @HeadingId)";
                foreach (var part in parts)
                {
                    connection.Execute(sqlQuery, part, transaction);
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
