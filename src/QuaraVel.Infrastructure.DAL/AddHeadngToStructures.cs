/*
 * Migration that adds a nullable text column HeadingUserValue to the Structures table; Down drops
 * it again.
 */
using System;
using FluentMigrator;

namespace QuaraVel.Infrastructure.DAL
{
    [Migration(2024020401)]
    public class AddHeadngToStructures : Migration
    {
        public override void Up()
        {
            // The existence check lets Up succeed on databases that already have the column.
            if (!Schema.Table("Structures").Column("HeadingUserValue").Exists())
            {
                Create.Column("HeadingUserValue")
                    .OnTable("Structures")
                    .AsString()
                    .Nullable();
            }
        }

        public override void Down()
        {
            Delete.Column("HeadingUserValue").FromTable("Structures");
        }
    }
}
