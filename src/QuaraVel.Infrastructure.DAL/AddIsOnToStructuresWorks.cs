/*
 * Migration that adds a required boolean IsOn flag to StructuresWorks; Down removes it.
 */
using FluentMigrator;

namespace QuaraVel.Infrastructure.DAL
{
    [Migration(2024042201)]
    public class AddIsOnToStructuresWorks : Migration
    {
        public override void Up()
        {
            if (!Schema.Table("StructuresWorks").Column("IsOn").Exists())
            {
                Create.Column("IsOn")
                    .OnTable("StructuresWorks")
                    .AsBoolean()
                    .NotNullable()
                    .WithDefaultValue(true);
            }
        }

        public override void Down()
        {
            Delete.Column("IsOn").FromTable("StructuresWorks");
        }
    }
}
