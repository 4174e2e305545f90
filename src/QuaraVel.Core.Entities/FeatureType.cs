/*
 * Enumerates four kinds of feature value: alphanumeric, logic, numeric and range.
 */
namespace QuaraVel.Core.Entities
{
    public enum FeatureType
    {
        Alphanumeric,
        Logic,
        Numeric,
        Range
    }
}
