/*
 * Describes a catalogue part with its identity, supplier, unit, weight and several flags.
 * WeightToString is its only computed member.
 */
namespace QuaraVel.Core.Entities
{
    public class PartInfo
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public string Supplier { get; set; }

        public string Unit { get; set; }

        public double Weight { get; set; }

        public bool UseInLop { get; set; }

        public int HeadingId { get; set; }

        /// <summary>
        /// Zero weight gives empty text instead of "0". Any other weight uses the current culture,
        /// so 1.5 may show as "1,5".
        /// </summary>
        public string WeightToString
        {
            get
            {
                if (Weight != 0)
                {
                    return Weight.ToString();
                }

                return string.Empty;
            }
        }

        public bool CallbackIsOn { get; set; }

        public bool IdNotFound { get; set; }

        public bool IsUserPart { get; set; }
    }
}
