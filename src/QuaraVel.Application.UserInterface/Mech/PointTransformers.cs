using QuaraVel.Core.Entities;

namespace QuaraVel.Application.UserInterface.Mech
{
    /// <summary>
    /// Side view of the span on a canvas: Y (along the span) to x, height Z to y, which grows
    /// downwards from OffsetY, the canvas y of Z = 0.
    /// </summary>
    public class PointTransformerRirhtView : IPointTransformer
    {
        public double OffsetX { get; }
        public double OffsetY { get; }
        public double ScaleX { get; }
        public double ScaleY => ScaleX;
        public double ScaleZ { get; }

        public PointTransformerRirhtView(double scaleX, double scaleZ, double offsetX, double offsetY)
        {
            ScaleX = scaleX;
            ScaleZ = scaleZ;
            OffsetX = offsetX;
            OffsetY = offsetY;
        }

        public virtual SimplePoint2D Transform(SimplePoint3D point3D) =>
            new SimplePoint2D(OffsetX + point3D.Y * ScaleX, OffsetY - point3D.Z * ScaleZ);
    }

    /// <summary>
    /// Front view of the support: X (across the line) to x, Z to y, at 40 canvas units per metre
    /// as the side view's heights, the support axis at x 150 and the ground at y 400.
    /// </summary>
    public class PointTransformerFrontView : PointTransformerRirhtView
    {
        public PointTransformerFrontView() : base(40, 40, 150, 400) { }

        public override SimplePoint2D Transform(SimplePoint3D point3D) =>
            new SimplePoint2D(OffsetX + point3D.X * ScaleX, OffsetY - point3D.Z * ScaleZ);
    }
}
