/*
 * Maps 3D points onto the CAD XY plane as a side view. The input Y becomes X and the input Z
 * becomes Y, each scaled and offset; the input X is not used and the output Z is always 0. Both
 * Transform overloads apply the same formula, one to a single point and one to a sequence.
 */
using QuaraVel.Core.Entities;
using System.Collections.Generic;

namespace QuaraVel.Application.Plugin
{
	public class PointTransformerCADxy
	{
		public double ScaleX => 0;
		public double ScaleY { get; set; }
		public double ScaleZ { get; set; }

		public double OffsetX { get; set; }
		public double OffsetY { get; set; }

		public PointTransformerCADxy(double scaleY, double scaleZ, double offsetX, double offsetY)
		{
			ScaleY = scaleY;
			ScaleZ = scaleZ;
			OffsetX = offsetX;
			OffsetY = offsetY;
		}

		/// <summary>
		/// Example: ScaleY 2, OffsetX 10 and Y 3 give x = 16; ScaleZ 1, OffsetY -5 and Z 4 give y =
		/// -1, so the result is (16, -1, 0).
		/// </summary>
		public Autodesk.AutoCAD.Geometry.Point3d Transform(SimplePoint3D point3D)
		{
			double x = ScaleY * point3D.Y + OffsetX;
			double y = ScaleZ * point3D.Z + OffsetY;
			return new Autodesk.AutoCAD.Geometry.Point3d(x, y, 0);
		}

		/// <summary>
		/// An empty sequence gives an empty collection, and points keep their input order.
		/// </summary>
		public Autodesk.AutoCAD.Geometry.Point3dCollection Transform(IEnumerable<SimplePoint3D> points)
		{
			var result = new Autodesk.AutoCAD.Geometry.Point3dCollection();
			foreach (var cableroutePoint in points)
			{
				double x = ScaleY * cableroutePoint.Y + OffsetX;
				double y = ScaleZ * cableroutePoint.Z + OffsetY;
				result.Add(new Autodesk.AutoCAD.Geometry.Point3d(x, y, 0));
			}
				
			return result;
		}
	}
}
