namespace QuaraVel.Core.Entities.Mech
{
    /// <summary>
    /// Climate load cases used in mechanical calculations.
    /// </summary>
    public enum ClimateConditionsPue
    {
        WindIce, Wind, Ice, Tmin, Ta, Tmax, T15,
    }
}
