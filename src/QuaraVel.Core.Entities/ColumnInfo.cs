/*
 * Holds one row of SQLite table_info output, with each of its five column attributes kept as a
 * plain string.
 */
namespace QuaraVel.Core.Entities
{
    // PRAGMA table_info(taskProps)
    public class ColumnInfo
    {
        public string Cid { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string Notnull { get; set; }
        public string Dflt_value { get; set; }
    }
}
