namespace QuaraVel.Core.Entities
{
    // Таблица TypeOfDwgObject-tv от базата данни в main.db
    public class TypeOfDwgObjectMainDB
    {
        public string ID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Refers to HeadingMainDB.Id.
        /// </summary>
        public int HeadingId { get; set; }
        public int Order { get; set; }
        public bool IsPole { get; set; }
    }
}
