using System.Collections.Generic;

namespace QuaraVel.Core.Entities.Mech
{
    /// <summary>
    /// Conductors of one calculation variant: the feeders' conductors and the branches.
    /// </summary>
    public class Variant
    {
        public List<Feeder> Feeders { get; set; } = new List<Feeder>();
        public List<Branch> Branches { get; set; } = new List<Branch>();
    }

    public class Feeder
    {
        public List<Conductor> Conductors { get; set; } = new List<Conductor>();
    }
}
