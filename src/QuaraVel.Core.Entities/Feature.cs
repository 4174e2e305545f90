/*
 * Holds a described, typed value with its unit, plus a SortNumber for ordering among features.
 */
namespace QuaraVel.Core.Entities
{
    public class Feature
    {
        public string Id { get; set; }
        public string Description { get; set; }
        public FeatureType Type { get; set; }
        public string Value { get; set; }
        public string Unit { get; set; }
        public int SortNumber { get; set; }
    }
}
