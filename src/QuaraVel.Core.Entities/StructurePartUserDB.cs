/*
 * Maps one row linking a structure Id to a part Id, with its quantity, BOM flag and comment.
 */
namespace QuaraVel.Core.Entities
{
    // Таблица StructurePart-usr от базата данни user.db
    public class StructurePartUserDB
    {
        public string StructureId { get; set; }
        public string PartId { get; set; }
        public double Quantity { get; set; }
        public bool UseInTheBOM { get; set; }
        public string Comment { get; set; }
    }
}
