/*
 * Adds a required text Formula column to StructuresParts and StructuresWorks and fills it from
 * each row's Quantity. Up checks each table separately and adds and seeds the column only where it
 * is missing. Down drops the column from both tables.
 */
using FluentMigrator;

namespace QuaraVel.Infrastructure.DAL
{
    [Migration(2026041401)]
    public class AddFormulasToStructures : Migration
    {
        public override void Up()
        {
            if (!Schema.Table("StructuresParts").Column("Formula").Exists())
            {
                Alter
                    .Table("StructuresParts")
                    .AddColumn("Formula")
                    .AsString()
                    .NotNullable()
                    .WithDefaultValue("");
                // Runs only right after the column is added, so a rerun never overwrites existing
                // formulas. For example, a Quantity of 3 becomes the formula "3".
                Execute.Sql("UPDATE StructuresParts SET Formula = CAST(Quantity AS TEXT)");
            }

            if (!Schema.Table("StructuresWorks").Column("Formula").Exists())
            {
                Alter
                    .Table("StructuresWorks")
                    .AddColumn("Formula")
                    .AsString()
                    .NotNullable()
                    .WithDefaultValue("");
                // The same seeding is applied to work rows.
                Execute.Sql("UPDATE StructuresWorks SET Formula = CAST(Quantity AS TEXT)");
            }
        }

        public override void Down()
        {
            Delete
                .Column("Formula")
                .FromTable("StructuresParts");

            Delete
                .Column("Formula")
                .FromTable("StructuresWorks");
        }
    }
}
