namespace QuaraVel.Core.Entities
{
    /// <summary>
    /// Row of the bill of works; Style tells headings from work rows, as in BomRowDTO.
    /// </summary>
    public class BowRowDTO
    {
        public RowStyle Style { get; set; } = RowStyle.Data;
        public string Number { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Unit { get; set; } = string.Empty;
        public double Quantity { get; set; }
        public string Id { get; set; } = string.Empty;
        public string Comment { get; set; } = string.Empty;
    }
}
