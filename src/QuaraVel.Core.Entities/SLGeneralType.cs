namespace QuaraVel.Core.Entities
{
    /// <summary>
    /// Coarse kind of a drawing object; Unknown is used when no other kind fits.
    /// </summary>
    public enum SLGeneralType { Structure, Conductor, Trench, LinearObj, Unknown,
        // other names the Plugin uses for the same kinds
        AnyDevice = Structure, CableLine = Conductor, Fiber = Conductor, MultiVertices = LinearObj }; // General object type
}
