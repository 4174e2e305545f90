namespace QuaraVel.Core.Entities.Mech
{
    /// <summary>
    /// Object under the span; rivers are split by navigability and by water or ice level.
    /// </summary>
    public enum CrossedObjectType
    {
        Ground,
        Wire,
        NavigableRiver_WaterLevel,
        NavigableRiver_IceLevel,
        NotNavigableRiver_WaterLevel,
        NotNavigableRiver_IceLevel
    }
}
