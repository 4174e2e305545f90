namespace QuaraVel.Core.Entities.Mech
{
    /// <summary>
    /// Every member has a label in Dictionaries.CrossedObjectTypes. A new member needs one too.
    /// </summary>
    public enum CrossedObjectType
    {
        Ground,
        Wire,
        NavigableRiver_WaterLevel,
        NavigableRiver_IceLevel,
        NotNavigableRiver_WaterLevel,
        NotNavigableRiver_IceLevel,
    }
}
