/*
 * Holds a part reference with its quantity, on/off flag, comment and formula.
 */
namespace QuaraVel.Core.Entities
{
    public class PartCadModel : System.ICloneable
    {
        public string Id { get; set; }
        public double Quantity { get; set; }
        public bool IsOn { get; set; } = true;
        public string Comment { get; set; }
        public string Formula { get; set; } = string.Empty;

        /// <summary>
        /// MemberwiseClone makes a shallow copy; since all fields are strings, doubles or bools,
        /// the copy can be changed independently.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Formula is not compared, so parts that differ only in Formula count as equal.
        /// </summary>
        public bool Equals(PartCadModel part)
        {
            return part != null &&
                Id == part.Id &&
                Quantity == part.Quantity &&
                IsOn == part.IsOn &&
                Comment == part.Comment;
        }
    }
}
