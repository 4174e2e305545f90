/*
 * Holds one control measurement of a span: two fixing points, a point on the line, the crossed
 * object and the conductor point, with the measured distance and sag.
 */
namespace QuaraVel.Core.Entities.Mech
{
    using System;

    public class ControlMeasurement
    {
        public SimplePoint3D FixingPoint1 { get; set; }

        public SimplePoint3D FixingPoint2 { get; set; }

        public SimplePoint3D PointOnLine { get; set; }
        public SimplePoint3D CrossedObject { get; set; }
        public SimplePoint3D PointOnConductor { get; set; }

        public Double Distance { get; set; }

        public Double Sag { get; set; }
    }
}
