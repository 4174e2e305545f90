/*
 * Carries one part row for a bill-of-materials drawing, with a heading name and order for
 * grouping; string properties default to null.
 */
namespace QuaraVel.Core.Entities
{
    public class PartForBomDwgDTO
    {
        public string HeadingName { get; set; }
        public int HeadingOrder { get; set; }
        public int Number { get; set; }
        public string Id { get; set; }
        public string LongName { get; set; }
        public double Quantity { get; set; }
        public double Weight { get; set; }
        public string Comment { get; set; }
    }
}
