/*
 * Declares three comparison modes: Basic, PartsOnly and Full.
 */
namespace QuaraVel.Core.Entities
{
    public enum ComparisonMode
    {
        Basic,
        PartsOnly,
        Full
    }
}
