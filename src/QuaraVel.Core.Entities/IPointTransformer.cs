/*
 * Declares a conversion from 3D to 2D points, exposing X and Y offsets and X, Y and Z scales.
 */
namespace QuaraVel.Core.Entities
{
    public interface IPointTransformer
    {
        double OffsetX { get; }
        double OffsetY { get; }
        double ScaleX { get; }
        double ScaleY { get; }
        double ScaleZ { get; }

        SimplePoint2D Transform(SimplePoint3D point3D);
    }
}
