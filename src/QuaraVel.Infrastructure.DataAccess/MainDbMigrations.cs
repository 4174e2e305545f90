/*
 * FluentMigrator migrations that add columns to the Structures, StructuresWorks and
 * StructuresParts tables, then rewrite plain-number Formula text into one invariant form. The
 * runner applies them in ascending order of the Migration attribute's number and records which
 * ones ran. UserDbProvider.MigrateUp scans this assembly, so these run against the user database
 * file. Each Up that adds a column first checks whether the column exists, so a database that
 * already has it passes without error. The Down methods drop their columns without such a check.
 */
using FluentMigrator;
using FluentMigrator.Builders.Insert;
using FluentMigrator.Runner;
using System.Data;

namespace QuaraVel.Infrastructure.DataAccess
{
    /// <summary>
    /// A new migration needs a number not used before and higher than those already applied, or the
    /// runner will not pick it up in the intended order.
    /// </summary>
    [Migration(2022073001)]
    public class AddSchemeSymbolToStructures : Migration
    {
        public override void Up()
        {
            // NotNullable with a default, so existing rows receive "defaultBlock" when the column
            // is added.
            if (!Schema.Table("Structures").Column("SchemeSymbol").Exists())
                Create.Column("SchemeSymbol").OnTable("Structures")
                    .AsString()
                    .NotNullable()
                    .WithDefaultValue("defaultBlock");
        }
        public override void Down()
        {
            Delete.Column("SchemeSymbol").FromTable("Structures");
        }
    }

    [Migration(2024020401)]
    public class AddHeadngToStructures : Migration
    {
        public override void Up()
        {
            // Nullable with no default, so existing rows get NULL.
            if (!Schema.Table("Structures").Column("HeadingUserValue").Exists())
                Create.Column("HeadingUserValue").OnTable("Structures")
                    .AsString()
                    .Nullable();
                    
        }
        public override void Down()
        {
            Delete.Column("HeadingUserValue").FromTable("Structures");
        }
    }

    [Migration(2024042201)]
    public class AddIsOnToStructuresWorks : Migration
    {
        public override void Up()
        {
            // The default true makes every existing work row count as on after the upgrade.
            if (!Schema.Table("StructuresWorks").Column("IsOn").Exists())
                Create.Column("IsOn").OnTable("StructuresWorks")
                    .AsBoolean()
                    .NotNullable()
                    .WithDefaultValue(true);
        }
        public override void Down()
        {
            Delete.Column("IsOn").FromTable("StructuresWorks");
        }
    }

    [Migration(2026041401)]
    public class AddFormulasToStructures : Migration
    {
        public override void Up()
        {
            if (!Schema.Table("StructuresParts").Column("Formula").Exists())
            {
                // Starts every row with an empty formula, then the UPDATE seeds it from Quantity.
                // The UPDATE runs only when the column was just created, so formulas in a database
                // that already has the column are never overwritten.
                Alter.Table("StructuresParts")
                    .AddColumn("Formula")
                    .AsString()
                    .NotNullable()
                    .WithDefaultValue("");
                
                // The text is whatever SQLite's cast produces for the stored Quantity;
                // NormalizeFormulas later rewrites such plain numbers into its canonical form.
                Execute.Sql("UPDATE StructuresParts SET Formula = CAST(Quantity AS TEXT)");
            }

            if (!Schema.Table("StructuresWorks").Column("Formula").Exists())
            {
                Alter.Table("StructuresWorks")
                    .AddColumn("Formula")
                    .AsString()
                    .NotNullable()
                    .WithDefaultValue("");
                
                Execute.Sql("UPDATE StructuresWorks SET Formula = CAST(Quantity AS TEXT)");
            }
        }
        public override void Down()
        {
            // Drops both columns in one step, losing any formulas entered since the upgrade.
            Delete.Column("Formula").FromTable("StructuresParts");
            Delete.Column("Formula").FromTable("StructuresWorks");
        }
    }

    [Migration(2026060201)]
    public class NormalizeFormulas : Migration
    {
        /// <summary>
        /// Down is empty, so rolling back leaves formulas in their normalized text.
        /// </summary>
        public override void Up()
        {
            NormalizeStructuresPartsFormulas();
            NormalizeStructuresWorksFormulas();
        }

        public override void Down()
        {
        }

        private void NormalizeStructuresPartsFormulas()
        {
            // Runs inside the migration's transaction, so the reads and updates commit or roll
            // back together.
            Execute.WithConnection((connection, transaction) =>
            {
                // All rows are read into memory first, so the reader is closed before UPDATE
                // commands run on the same connection.
                var rows = new System.Collections.Generic.List<(string StructureId, string PartId, string Formula)>();

                using (var command = connection.CreateCommand())
                {
                    command.Transaction = transaction;
                    command.CommandText = @"SELECT StructureId, PartId, Formula
                          FROM StructuresParts
                          WHERE Formula IS NOT NULL";
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            rows.Add((reader.GetString(0), reader.GetString(1), reader.GetString(2)));
                        }
                    }
                }

                foreach (var row in rows)
                {
                    // Formulas that are not a single plain number, such as expressions, are left
                    // untouched.
                    if (!TryNormalizeNumericFormula(row.Formula, out var normalizedFormula))
                        continue;

                    // Rows whose text is already canonical are skipped, so only changed rows are
                    // written.
                    if (string.Equals(row.Formula, normalizedFormula, System.StringComparison.Ordinal))
                        continue;

                    using (var command = connection.CreateCommand())
                    {
                        command.Transaction = transaction;
                        // Values are bound as parameters; the row is identified by the StructureId
                        // and PartId pair.
                        command.CommandText = @"UPDATE StructuresParts
                              SET Formula = @formula
                              WHERE StructureId = @structureId
                                AND PartId = @partId";

                        var formulaParameter = command.CreateParameter();
                        formulaParameter.ParameterName = "@formula";
                        formulaParameter.DbType = System.Data.DbType.String;
                        formulaParameter.Value = normalizedFormula;
                        command.Parameters.Add(formulaParameter);

                        var structureIdParameter = command.CreateParameter();
                        structureIdParameter.ParameterName = "@structureId";
                        structureIdParameter.DbType = System.Data.DbType.String;
                        structureIdParameter.Value = row.StructureId;
                        command.Parameters.Add(structureIdParameter);

                        var partIdParameter = command.CreateParameter();
                        partIdParameter.ParameterName = "@partId";
                        partIdParameter.DbType = System.Data.DbType.String;
                        partIdParameter.Value = row.PartId;
                        command.Parameters.Add(partIdParameter);

                        command.ExecuteNonQuery();
                    }
                }
            });
        }

        private void NormalizeStructuresWorksFormulas()
        {
            Execute.WithConnection((connection, transaction) =>
            {
                var rows = new System.Collections.Generic.List<(string StructureId, string WorkId, string Formula)>();

                using (var command = connection.CreateCommand())
                {
                    command.Transaction = transaction;
                    // Work rows are identified by StructureId and Id, in place of PartId.
                    command.CommandText = @"SELECT StructureId, Id, Formula
                          FROM StructuresWorks
                          WHERE Formula IS NOT NULL";
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            rows.Add((reader.GetString(0), reader.GetString(1), reader.GetString(2)));
                        }
                    }
                }

                foreach (var row in rows)
                {
                    if (!TryNormalizeNumericFormula(row.Formula, out var normalizedFormula))
                        continue;

                    if (string.Equals(row.Formula, normalizedFormula, System.StringComparison.Ordinal))
                        continue;

                    using (var command = connection.CreateCommand())
                    {
                        command.Transaction = transaction;
                        command.CommandText = @"UPDATE StructuresWorks
                              SET Formula = @formula
                              WHERE StructureId = @structureId
                                AND Id = @id";

                        var formulaParameter = command.CreateParameter();
                        formulaParameter.ParameterName = "@formula";
                        formulaParameter.DbType = System.Data.DbType.String;
                        formulaParameter.Value = normalizedFormula;
                        command.Parameters.Add(formulaParameter);

                        var structureIdParameter = command.CreateParameter();
                        structureIdParameter.ParameterName = "@structureId";
                        structureIdParameter.DbType = System.Data.DbType.String;
                        structureIdParameter.Value = row.StructureId;
                        command.Parameters.Add(structureIdParameter);

                        var idParameter = command.CreateParameter();
                        idParameter.ParameterName = "@id";
                        idParameter.DbType = System.Data.DbType.String;
                        idParameter.Value = row.WorkId;
                        command.Parameters.Add(idParameter);

                        command.ExecuteNonQuery();
                    }
                }
            });
        }

        /// <summary>
        /// Trims the text, requires a plain numeric literal, parses it with the invariant culture
        /// and reformats it with "G15". Examples: " 2.50 " gives "2.5", "007" gives "7", "1e3"
        /// gives "1000", and "1.23456789012345678" rounds to "1.23456789012346". Text like "2*3",
        /// "1,5" or "1." is rejected.
        /// </summary>
        private static bool TryNormalizeNumericFormula(string formula, out string normalizedFormula)
        {
            normalizedFormula = null;
            if (string.IsNullOrWhiteSpace(formula))
                return false;

            var trimmed = formula.Trim();
            // The regex admits only an optional sign, digits, a decimal point followed by digits,
            // and an exponent, so tokens such as "NaN" or "Infinity" that double.TryParse would
            // accept never get through.
            if (!NumericLiteralRegex.IsMatch(trimmed))
                return false;

            if (!double.TryParse(trimmed,
                System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture,
                out var value))
            {
                return false;
            }

            normalizedFormula = value.ToString("G15", System.Globalization.CultureInfo.InvariantCulture);
            return true;
        }

        /// <summary>
        /// Anchored with ^ and $ so the whole trimmed string must be the number; built once and
        /// shared by every call.
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex NumericLiteralRegex =
            new System.Text.RegularExpressions.Regex(@"^[+-]?(?:\d+(?:\.\d+)?|\.\d+)(?:[eE][+-]?\d+)?$",
                System.Text.RegularExpressions.RegexOptions.Compiled |
                System.Text.RegularExpressions.RegexOptions.CultureInvariant);
    }
}
