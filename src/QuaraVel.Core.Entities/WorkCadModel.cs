/*
 * Holds a work entry's id, quantity, formula and on/off flag.
 */
namespace QuaraVel.Core.Entities
{
    public class WorkCadModel
    {
        public string Id { get; set; }
        public double Quantity { get; set; }
        public string Formula { get; set; } = string.Empty;
        public bool IsOn { get; set; } = true;

        /// <summary>
        /// Compares only Id and Quantity, so entries that differ only in Formula or IsOn count as
        /// equal.
        /// </summary>
        public bool Equals(WorkCadModel work)
        {
            return work != null && Id == work.Id && Quantity == work.Quantity;
        }
    }
}
