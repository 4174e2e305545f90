namespace QuaraVel.Core.Entities
{
    /// <summary>
    /// Coarse kind of a drawing object; Unknown is used when no other kind fits.
    /// </summary>
    public enum SLGeneralType { Structure, Conductor, Trench, LinearObj, Unknown, Fiber, CableLine, AnyDevice, MultiVertices }; // General object type
}
