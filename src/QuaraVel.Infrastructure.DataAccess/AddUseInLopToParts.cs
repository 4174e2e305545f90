/*
 * Adds a non-null boolean UseInLop column, defaulting to false, to the Parts table, and drops it
 * again on rollback.
 */
using FluentMigrator;

namespace QuaraVel.Infrastructure.DataAccess
{
    [Migration(2026_07_12_01)]
    public class AddUseInLopToParts : Migration
    {
        public override void Up()
        {
            // Skipping an existing column lets Up run again without failing.
            if (!Schema.Table("Parts").Column("UseInLop").Exists())
            {
                // The false default fills existing rows, so NotNullable holds for them.
                Alter.Table("Parts")
                    .AddColumn("UseInLop").AsBoolean().NotNullable().WithDefaultValue(false);
            }
        }

        public override void Down()
        {
            Delete.Column("UseInLop").FromTable("Parts");
        }
    }
}
