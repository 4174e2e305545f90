namespace QuaraVel.Core.Entities
{
    // Таблица Heading от базата данни в main.db
    public class HeadingMainDB
    {
        /// <summary>
        /// Heading rows group object types; Order sets their sequence.
        /// </summary>
        public int Id { get; set; }
        public string Name { get; set; }
        public int Order { get; set; }
    }
}
