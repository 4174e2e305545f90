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
        // Cases of the mechanical calculation (UserInterface Mech); PlaneGround is its name for Ground, and
        // saved files may hold either (the alias stays last so it shifts no value).
        Road, WireJoint, WireJointRoad, WireJointIce, WireJointRoadIce,
        PlaneGround = Ground,
        Conductor = Wire, // the name the crossing profile drawing (Plugin CrossingReport) uses
    }
}
