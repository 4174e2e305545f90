namespace QuaraVel.Core.Entities.Mech
{
    /// <summary>
    /// Climate load cases used in mechanical calculations.
    /// </summary>
    public enum ClimateConditionsPue
    {
        WindIce, Wind, Ice, Tmin, Ta, Tmax, T15,
        // The same cases under the names the side view (UserInterface Mech/RightViewVM) uses.
        IceIndepended = Ice, HalfSafety = T15, MeanAnnual = Ta, Min = Tmin, Max = Tmax, WindIndepended = Wind,
        // The names the crossing profile drawing (Plugin CrossingReport) gives the cases.
        LowestTemperature = Tmin, MaxWind = Wind, MaxIce = Ice, MaxWindReliability = WindIce, MaxHeatLoad = Tmax,
        OptimalTemperature = Ta, LeastHeatLoad = T15,
    }
}
