// Stand-in for the CAD host (AutoCAD .NET API): the geometry types the add-in calls, with the math done for real.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point2d
    {
        public Point2d(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
        public Vector2d GetVectorTo(Point2d p) => p - this;
        public static Vector2d operator -(Point2d a, Point2d b) => new Vector2d(a.X - b.X, a.Y - b.Y);
        public static bool operator ==(Point2d a, Point2d b) => (a - b).Length <= 1e-10;
        public static bool operator !=(Point2d a, Point2d b) => !(a == b);
        public override bool Equals(object o) => o is Point2d p && p == this;
        public override int GetHashCode() => HashCode.Combine(X, Y);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1})", X, Y);
    }

    public struct Vector2d
    {
        public Vector2d(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
        public static Vector2d XAxis => new Vector2d(1, 0);
        public double Length => Math.Sqrt(X * X + Y * Y);
        /// <summary>Unsigned angle between the vectors, 0..π.</summary>
        public double GetAngleTo(Vector2d v) => Math.Acos(Math.Max(-1, Math.Min(1, (X * v.X + Y * v.Y) / (Length * v.Length))));
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1})", X, Y);
    }

    public struct Point3d : IEquatable<Point3d>
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static Point3d Origin => new Point3d(0, 0, 0);
        public double DistanceTo(Point3d p) => (p - this).Length;
        public Point3d TransformBy(Matrix3d m) => m.Apply(X, Y, Z, 1);
        public Point2d Convert2d(Plane plane)
        {
            var v = this - plane.PointOnPlane;
            plane.Axes(out var u, out var w);
            return new Point2d(v.DotProduct(u), v.DotProduct(w));
        }
        /// <summary>Projects the point onto the plane along the direction.</summary>
        public Point3d Project(Plane plane, Vector3d direction)
        {
            double t = (plane.PointOnPlane - this).DotProduct(plane.Normal) / direction.DotProduct(plane.Normal);
            return this + direction * t;
        }
        public bool Equals(Point3d p) => this == p;
        public override bool Equals(object o) => o is Point3d p && p == this;
        public override int GetHashCode() => HashCode.Combine(X, Y, Z);
        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3d operator +(Point3d a, Vector3d v) => new Point3d(a.X + v.X, a.Y + v.Y, a.Z + v.Z);
        public static bool operator ==(Point3d a, Point3d b) => (a - b).Length <= 1e-10;
        public static bool operator !=(Point3d a, Point3d b) => !(a == b);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", X, Y, Z);
    }

    public struct Vector3d
    {
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        public double DotProduct(Vector3d v) => X * v.X + Y * v.Y + Z * v.Z;
        public Vector3d CrossProduct(Vector3d v) => new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        public Vector3d MultiplyBy(double f) => this * f;
        public Vector3d GetNormal() => Length == 0 ? this : this * (1 / Length);
        public Vector3d TransformBy(Matrix3d m) { var p = m.Apply(X, Y, Z, 0); return new Vector3d(p.X, p.Y, p.Z); }
        /// <summary>Unsigned angle between the vectors, 0..π.</summary>
        public double GetAngleTo(Vector3d v) => Math.Atan2(CrossProduct(v).Length, DotProduct(v));
        /// <summary>Angle from this vector to v, counterclockwise about the reference vector, 0..2π.</summary>
        public double GetAngleTo(Vector3d v, Vector3d reference)
        {
            double a = GetAngleTo(v);
            return CrossProduct(v).DotProduct(reference) < 0 ? 2 * Math.PI - a : a;
        }
        public bool IsCodirectionalTo(Vector3d v) => Length > 0 && v.Length > 0 && CrossProduct(v).Length <= 1e-10 * Length * v.Length && DotProduct(v) > 0;
        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3d operator -(Vector3d a) => a * -1;
        public static Vector3d operator *(Vector3d a, double f) => new Vector3d(a.X * f, a.Y * f, a.Z * f);
        public static bool operator ==(Vector3d a, Vector3d b) => (a - b).Length <= 1e-10;
        public static bool operator !=(Vector3d a, Vector3d b) => !(a == b);
        public override bool Equals(object o) => o is Vector3d v && v == this;
        public override int GetHashCode() => HashCode.Combine(X, Y, Z);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", X, Y, Z);
    }

    public struct Scale3d
    {
        public Scale3d(double factor) : this(factor, factor, factor) { }
        public Scale3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }

    public struct CoordinateSystem3d
    {
        public CoordinateSystem3d(Point3d origin, Vector3d xAxis, Vector3d yAxis) { Origin = origin; Xaxis = xAxis; Yaxis = yAxis; }
        public Point3d Origin { get; }
        public Vector3d Xaxis { get; }
        public Vector3d Yaxis { get; }
        public Vector3d Zaxis => Xaxis.CrossProduct(Yaxis);
    }

    /// <summary>4x4 transform, row-major; the default value is the identity.</summary>
    public struct Matrix3d
    {
        private readonly double[] m;
        public Matrix3d(double[] data) { m = (double[])data.Clone(); }
        private double this[int r, int c] => m == null ? (r == c ? 1 : 0) : m[r * 4 + c];
        public static Matrix3d Identity => new Matrix3d(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });

        internal Point3d Apply(double x, double y, double z, double w) => new Point3d(
            this[0, 0] * x + this[0, 1] * y + this[0, 2] * z + this[0, 3] * w,
            this[1, 0] * x + this[1, 1] * y + this[1, 2] * z + this[1, 3] * w,
            this[2, 0] * x + this[2, 1] * y + this[2, 2] * z + this[2, 3] * w);

        public CoordinateSystem3d CoordinateSystem3d => new CoordinateSystem3d(
            Apply(0, 0, 0, 1), Vector3d.XAxis.TransformBy(this), Vector3d.YAxis.TransformBy(this));
        internal double Determinant3 => this[0, 0] * (this[1, 1] * this[2, 2] - this[1, 2] * this[2, 1])
            - this[0, 1] * (this[1, 0] * this[2, 2] - this[1, 2] * this[2, 0]) + this[0, 2] * (this[1, 0] * this[2, 1] - this[1, 1] * this[2, 0]);

        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            var r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++) r[i * 4 + j] += a[i, k] * b[k, j];
            return new Matrix3d(r);
        }

        /// <summary>Gauss-Jordan inverse; throws for a singular matrix.</summary>
        public Matrix3d Inverse()
        {
            var a = new double[4, 8];
            for (int i = 0; i < 4; i++) { for (int j = 0; j < 4; j++) a[i, j] = this[i, j]; a[i, i + 4] = 1; }
            for (int c = 0; c < 4; c++)
            {
                int p = c;
                for (int r = c + 1; r < 4; r++) if (Math.Abs(a[r, c]) > Math.Abs(a[p, c])) p = r;
                if (Math.Abs(a[p, c]) < 1e-14) throw new Runtime.Exception("eDegenerateGeometry", "Matrix is singular");
                for (int j = 0; j < 8; j++) (a[c, j], a[p, j]) = (a[p, j], a[c, j]);
                double d = a[c, c];
                for (int j = 0; j < 8; j++) a[c, j] /= d;
                for (int r = 0; r < 4; r++)
                {
                    if (r == c) continue;
                    double f = a[r, c];
                    for (int j = 0; j < 8; j++) a[r, j] -= f * a[c, j];
                }
            }
            var res = new double[16];
            for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) res[i * 4 + j] = a[i, j + 4];
            return new Matrix3d(res);
        }

        public static Matrix3d Displacement(Vector3d v) => new Matrix3d(new double[] { 1, 0, 0, v.X, 0, 1, 0, v.Y, 0, 0, 1, v.Z, 0, 0, 0, 1 });
        public static Matrix3d Scaling(double s, Point3d center) => Scaling(new Scale3d(s), center);
        internal static Matrix3d Scaling(Scale3d s, Point3d c) => new Matrix3d(new double[] {
            s.X, 0, 0, c.X * (1 - s.X), 0, s.Y, 0, c.Y * (1 - s.Y), 0, 0, s.Z, c.Z * (1 - s.Z), 0, 0, 0, 1 });
        /// <summary>Rotation by the angle (radians, right-hand rule) about the axis through the center.</summary>
        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            var n = axis.GetNormal();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c, x = n.X, y = n.Y, z = n.Z;
            var r = new Matrix3d(new double[] {
                t * x * x + c, t * x * y - s * z, t * x * z + s * y, 0,
                t * x * y + s * z, t * y * y + c, t * y * z - s * x, 0,
                t * x * z - s * y, t * y * z + s * x, t * z * z + c, 0, 0, 0, 0, 1 });
            return Displacement(center - Point3d.Origin) * r * Displacement(Point3d.Origin - center);
        }
        /// <summary>Maps the plane's own coordinates (arbitrary axis rule) to world coordinates.</summary>
        public static Matrix3d PlaneToWorld(Vector3d normal) => PlaneToWorld(new Plane(Point3d.Origin, normal));
        public static Matrix3d PlaneToWorld(Plane plane)
        {
            plane.Axes(out var u, out var v);
            var n = plane.Normal; var o = plane.PointOnPlane;
            return new Matrix3d(new double[] { u.X, v.X, n.X, o.X, u.Y, v.Y, n.Y, o.Y, u.Z, v.Z, n.Z, o.Z, 0, 0, 0, 1 });
        }
        internal static Matrix3d WorldToPlane(Vector3d normal) => PlaneToWorld(normal).Inverse();

        public static bool operator ==(Matrix3d a, Matrix3d b)
        {
            for (int i = 0; i < 16; i++) if (Math.Abs(a[i / 4, i % 4] - b[i / 4, i % 4]) > 1e-10) return false;
            return true;
        }
        public static bool operator !=(Matrix3d a, Matrix3d b) => !(a == b);
        public override bool Equals(object o) => o is Matrix3d x && x == this;
        public override int GetHashCode() => 0;
    }

    public class Plane
    {
        public Plane(Point3d origin, Vector3d normal) { PointOnPlane = origin; Normal = normal.GetNormal(); }
        public Point3d PointOnPlane { get; }
        public Vector3d Normal { get; }
        /// <summary>In-plane axes by the arbitrary axis rule, so 2D plane coordinates match the entities' own (OCS) ones.</summary>
        internal void Axes(out Vector3d u, out Vector3d v)
        {
            var n = Normal;
            u = (Math.Abs(n.X) < 1.0 / 64 && Math.Abs(n.Y) < 1.0 / 64 ? Vector3d.YAxis : Vector3d.ZAxis).CrossProduct(n).GetNormal();
            v = n.CrossProduct(u).GetNormal();
        }
    }

    /// <summary>
    /// Point3dCollection is a plain List&lt;Point3d&gt; in this stub, whereas AutoCAD's
    /// Point3dCollection is its own collection class and not a List&lt;Point3d&gt;, so List-only
    /// members called on it would not build against the host.
    /// </summary>
    public class Point3dCollection : List<Point3d>
    {
        public Point3dCollection() { }
    }

    public class LineSegment2d
    {
        public LineSegment2d(Point2d start, Point2d end) { StartPoint = start; EndPoint = end; }
        public Point2d StartPoint { get; }
        public Point2d EndPoint { get; }
    }

    public class LineSegment3d
    {
        public LineSegment3d(Point3d start, Point3d end) { StartPoint = start; EndPoint = end; }
        public Point3d StartPoint { get; }
        public Point3d EndPoint { get; }
        public double Length => StartPoint.DistanceTo(EndPoint);
        /// <summary>start + t·(end − start).</summary>
        public Point3d BaryComb(double t) => StartPoint + (EndPoint - StartPoint) * t;
    }

    public class Line3d
    {
        public Line3d(Point3d point, Vector3d direction) { PointOnLine = point; Direction = direction; }
        public Point3d PointOnLine { get; }
        public Vector3d Direction { get; }
    }

    /// <summary>Arc running counterclockwise about Normal from StartPoint to EndPoint.</summary>
    public class CircularArc3d
    {
        public CircularArc3d(Point3d center, Vector3d normal, double radius, Point3d start, Point3d end)
        { Center = center; Normal = normal.GetNormal(); Radius = radius; StartPoint = start; EndPoint = end; }
        public Point3d Center { get; }
        public Vector3d Normal { get; }
        public double Radius { get; }
        public Point3d StartPoint { get; }
        public Point3d EndPoint { get; }
        /// <summary>Tangent at the point, pointing the way the arc runs.</summary>
        public Line3d GetTangent(Point3d point) => new Line3d(point, Normal.CrossProduct(point - Center).GetNormal());
    }
}
