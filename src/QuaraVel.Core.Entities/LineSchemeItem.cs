/*
 * Groups what is attached to one pole for a line scheme: the conductors leaving it and lists of
 * related structures. Each list starts empty, so callers can add to it without null checks.
 */
using System.Collections.Generic;

namespace QuaraVel.Core.Entities
{
    public class LineSchemeItem
    {
        public StructureCadModel Pole { get; set; }
        public List<ConductorSchemeItem> Conductors { get; set; } = new List<ConductorSchemeItem>();

        public List<StructureCadModel> ServiceLines {get;set;} = new List<StructureCadModel>();
        public List<StructureCadModel> Groundings { get; set; } = new List<StructureCadModel>();
        public List<StructureCadModel> Streetlights { get; set; } = new List<StructureCadModel>();
        public List<StructureCadModel> SwitchingDevices { get; set; } = new List<StructureCadModel>();
        public List<StructureCadModel> OvervoltageProtection { get; set; } = new List<StructureCadModel>();
    }

    /// <summary>
    /// Pairs a conductor model with the handle of a next pole and its span, angle and offset
    /// values, all as plain settable data.
    /// </summary>
    public class ConductorSchemeItem
    {
        public string NextPoleHandle { get; set; }
        public double DirectionAngle { get; set; }
        public double Span { get; set; }

        public double PoleFromStartPointOfThisLine { get; set; }

        public ConductorCadModel Conductor { get; set; }
    }
}
