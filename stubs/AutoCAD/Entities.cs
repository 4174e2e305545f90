// Stand-in for the CAD host (AutoCAD .NET API): the entities the add-in draws and reads, with their geometry computed
// (lengths, closest points, segments, transforms, extents). There is no screen: highlighting only sets a flag.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Keeps drawing entities as plain in-memory data and computes their geometry without a host.
    /// Curves are broken into straight and circular pieces (Seg), and lengths, closest points,
    /// parameters and extents are all worked out from those pieces. Text and block references
    /// estimate their boxes from stored values. TransformBy rewrites the stored points, angles,
    /// normals and scales.
    /// </summary>
    public enum LineWeight
    {
        ByLineWeightDefault = -3, ByBlock = -2, ByLayer = -1, LineWeight000 = 0, LineWeight005 = 5, LineWeight009 = 9, LineWeight013 = 13,
        LineWeight015 = 15, LineWeight018 = 18, LineWeight020 = 20, LineWeight025 = 25, LineWeight030 = 30, LineWeight035 = 35,
        LineWeight040 = 40, LineWeight050 = 50, LineWeight053 = 53, LineWeight060 = 60, LineWeight070 = 70, LineWeight080 = 80,
        LineWeight090 = 90, LineWeight100 = 100, LineWeight106 = 106, LineWeight120 = 120, LineWeight140 = 140, LineWeight158 = 158,
        LineWeight200 = 200, LineWeight211 = 211
    }
    public enum AttachmentPoint { TopLeft = 1, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight, BaseLeft, BaseCenter, BaseRight }
    public enum SegmentType { Line = 0, Arc = 1, Coincident = 2, Point = 3, Empty = 4 }
    public enum MlineJustification { Top = 0, Zero = 1, Bottom = 2 }
    public enum ContentType { NoneContent = 0, BlockContent = 1, MTextContent = 2, ToleranceContent = 3 }
    public enum DynamicBlockReferencePropertyUnitsType { NoUnits = 0, Angular = 1, Distance = 2, Area = 3 }

    /// <summary>A straight piece or a circular arc of a curve, in world coordinates, with the curve parameters it spans.</summary>
    internal struct Seg
    {
        public Point3d A, B, C;
        public Vector3d N, U, V;
        public double R, A0, Sw, P0, P1;
        public bool Arc;
        public static Seg Line(Point3d a, Point3d b, double p0, double p1) => new Seg { A = a, B = b, P0 = p0, P1 = p1 };
        public static Seg ArcOf(Point3d c, Vector3d n, double r, double a0, double sweep, double p0, double p1)
        {
            new Plane(c, n).Axes(out var u, out var v);
            var s = new Seg { Arc = true, C = c, N = n.GetNormal(), U = u, V = v, R = r, A0 = a0, Sw = sweep, P0 = p0, P1 = p1 };
            s.A = s.At(0); s.B = s.At(1);
            return s;
        }
        public double Len => Arc ? Math.Abs(Sw) * R : A.DistanceTo(B);
        public Point3d At(double t) => Arc ? C + (U * Math.Cos(A0 + Sw * t) + V * Math.Sin(A0 + Sw * t)) * R : A + (B - A) * t;
        private double Travel(double angle) { double r = (angle - A0) * Math.Sign(Sw) % (2 * Math.PI); return r < 0 ? r + 2 * Math.PI : r; }
        /// <summary>Fraction 0..1 of the closest point (beyond 0..1 on an extended straight piece).</summary>
        public double Closest(Point3d p, bool extend)
        {
            if (!Arc)
            {
                var d = B - A; double l2 = d.DotProduct(d);
                double t = l2 == 0 ? 0 : (p - A).DotProduct(d) / l2;
                return extend ? t : Math.Max(0, Math.Min(1, t));
            }
            var w = p - C;
            double rel = Travel(Math.Atan2(w.DotProduct(V), w.DotProduct(U)));
            if (rel <= Math.Abs(Sw)) return rel / Math.Abs(Sw);
            return p.DistanceTo(At(0)) <= p.DistanceTo(At(1)) ? 0 : 1;
        }
        public IEnumerable<Point3d> Extremes()
        {
            yield return At(0); yield return At(1);
            if (!Arc) yield break;
            for (int k = 0; k < 4; k++) if (Travel(k * Math.PI / 2) <= Math.Abs(Sw)) yield return C + (U * Math.Cos(k * Math.PI / 2) + V * Math.Sin(k * Math.PI / 2)) * R;
        }
    }

    public abstract class Entity : DBObject
    {
        internal string layer = "0";
        internal string linetype = "ByLayer";
        [NotSaved] internal bool highlighted;

        /// <summary>The layer must exist in the entity's (or the working) drawing.</summary>
        public string Layer { get => layer; set => layer = Known(d => d.LayerTableId, value); }
        /// <summary>The linetype must be loaded in the entity's (or the working) drawing.</summary>
        public string Linetype { get => linetype; set => linetype = Known(d => d.LinetypeTableId, value); }
        public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByLayer, 256);
        public LineWeight LineWeight { get; set; } = LineWeight.ByLayer;
        public double LinetypeScale { get; set; } = 1;

        private string Known(Func<Database, ObjectId> table, string name)
        {
            var d = db ?? HostApplicationServices.WorkingDatabase;
            if (d != null && table(d).obj is SymbolTable t && !t.Has(name)) throw new Exception(ErrorStatus.KeyNotFound);
            return name;
        }

        internal bool IsOnLockedLayer => db != null && (db.LayerTableId.obj as SymbolTable)?.Find(layer) is LayerTableRecord l && l.IsLocked;

        /// <summary>Current layer, ByLayer colour/linetype/lineweight, and the drawing's current styles.</summary>
        public void SetDatabaseDefaults()
        {
            var d = db ?? HostApplicationServices.WorkingDatabase;
            if (d == null) return;
            layer = (d.Clayer.obj as SymbolTableRecord)?.Name ?? "0";
            linetype = "ByLayer";
            Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
            LineWeight = LineWeight.ByLayer;
            LinetypeScale = 1;
            Defaults(d);
        }
        internal virtual void Defaults(Database d) { }

        public virtual void TransformBy(Matrix3d transform) { }
        internal virtual IEnumerable<Point3d> ExtentPoints() => Enumerable.Empty<Point3d>();
        public Extents3d GeometricExtents => Extents3d.Of(ExtentPoints());
        public Extents3d? Bounds { get { var p = ExtentPoints().ToList(); return p.Count == 0 ? (Extents3d?)null : Extents3d.Of(p); } }
        public void Highlight() => highlighted = true;
        public void Unhighlight() => highlighted = false;

        /// <summary>Scale of a conformal transform and the direction an angle in the plane of <paramref name="normal"/> takes after it.</summary>
        internal static (double angle, Vector3d normal, double scale) Turn(double angle, Vector3d normal, Matrix3d m)
        {
            var x = Vector3d.XAxis.TransformBy(Matrix3d.PlaneToWorld(normal) * Matrix3d.Rotation(angle, Vector3d.ZAxis, Point3d.Origin)).TransformBy(m);
            var n = normal.TransformBy(m).GetNormal();
            var local = x.TransformBy(Matrix3d.WorldToPlane(n));
            double a = Math.Atan2(local.Y, local.X);
            return (a < 0 ? a + 2 * Math.PI : a, n, x.Length);
        }
    }

    public abstract class Curve : Entity
    {
        internal abstract List<Seg> Segs();
        public virtual Point3d StartPoint { get => Segs().First().At(0); set => throw new Exception(ErrorStatus.InvalidInput); }
        public virtual Point3d EndPoint { get => Segs().Last().At(1); set => throw new Exception(ErrorStatus.InvalidInput); }
        internal double TotalLength => Segs().Sum(s => s.Len);

        private (Seg seg, double t, double before) Closest(Point3d p, bool extend)
        {
            var segs = Segs();
            if (segs.Count == 0) throw new Exception(ErrorStatus.DegenerateGeometry);
            (Seg, double, double) best = default; double bestDist = double.MaxValue, before = 0;
            foreach (var s in segs)
            {
                double t = s.Closest(p, extend && segs.Count == 1 && !s.Arc), d = p.DistanceTo(s.At(t));
                if (d < bestDist) { bestDist = d; best = (s, t, before); }
                before += s.Len;
            }
            return best;
        }

        public Point3d GetClosestPointTo(Point3d givenPoint, bool extend) { var c = Closest(givenPoint, extend); return c.seg.At(c.t); }
        /// <summary>
        /// A point off the curve is first moved to its closest point on the curve, and that point's
        /// parameter is returned; AutoCAD throws for a point that is not on the curve.
        /// GetDistAtPoint below also snaps the point before measuring.
        /// </summary>
        public double GetParameterAtPoint(Point3d point) { var c = Closest(point, false); return c.seg.P0 + (c.seg.P1 - c.seg.P0) * c.t; }
        public double GetDistAtPoint(Point3d point) { var c = Closest(point, false); return c.before + c.seg.Len * c.t; }
        internal override IEnumerable<Point3d> ExtentPoints() => Segs().SelectMany(s => s.Extremes());
    }

    public class Line : Curve
    {
        internal Point3d Start, End;
        public Line() { }
        public Line(Point3d pointer1, Point3d pointer2) { Start = pointer1; End = pointer2; }
        public override Point3d StartPoint { get => Start; set => Start = value; }
        public override Point3d EndPoint { get => End; set => End = value; }
        public double Length => Start.DistanceTo(End);
        internal override List<Seg> Segs() => new List<Seg> { Seg.Line(Start, End, 0, Length) };
        public override void TransformBy(Matrix3d m) { Start = Start.TransformBy(m); End = End.TransformBy(m); }
    }

    public class Circle : Curve
    {
        public Circle() { }
        public Circle(Point3d center, Vector3d normal, double radius) { Center = center; Normal = normal; Radius = radius; }
        public Point3d Center { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public double Radius { get; set; }
        internal override List<Seg> Segs() => new List<Seg> { Seg.ArcOf(Center, Normal, Radius, 0, 2 * Math.PI, 0, 2 * Math.PI) };
        public override void TransformBy(Matrix3d m)
        {
            var (_, n, s) = Turn(0, Normal, m);
            Center = Center.TransformBy(m); Normal = n; Radius *= s;
        }
    }

    /// <summary>Lightweight polyline: 2D vertices in the plane of Normal at Elevation; a vertex's bulge shapes the segment after it.</summary>
    public class Polyline : Curve
    {
        internal struct Vertex { public Point2d Point; public double Bulge, StartWidth, EndWidth; }
        internal List<Vertex> Vertices = new List<Vertex>();
        public Polyline() { }
        public Polyline(int vertices) { Vertices.Capacity = vertices; }
        public bool Closed { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public double Elevation { get; set; }
        public int NumberOfVertices => Vertices.Count;
        public bool HasBulges => Vertices.Any(v => v.Bulge != 0);
        public double Length => TotalLength;

        private Point3d ToWcs(Point2d p) => new Point3d(p.X, p.Y, Elevation).TransformBy(Matrix3d.PlaneToWorld(Normal));
        private void Set(int i, Func<Vertex, Vertex> change) => Vertices[i] = change(Vertices[i]);

        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth) =>
            Vertices.Insert(index, new Vertex { Point = pt, Bulge = bulge, StartWidth = startWidth, EndWidth = endWidth });
        public void RemoveVertexAt(int index) => Vertices.RemoveAt(index);
        public void SetPointAt(int index, Point2d pt) => Set(index, v => { v.Point = pt; return v; });
        public void SetBulgeAt(int index, double bulge) => Set(index, v => { v.Bulge = bulge; return v; });
        public Point2d GetPoint2dAt(int index) => Vertices[index].Point;
        public Point3d GetPoint3dAt(int index) => ToWcs(Vertices[index].Point);
        public double GetBulgeAt(int index) => Vertices[index].Bulge;
        public double GetStartWidthAt(int index) => Vertices[index].StartWidth;
        public double GetEndWidthAt(int index) => Vertices[index].EndWidth;
        private int SegmentCount => Vertices.Count < 2 ? 0 : Closed ? Vertices.Count : Vertices.Count - 1;

        public SegmentType GetSegmentType(int index) =>
            index < 0 || index >= SegmentCount ? SegmentType.Empty
            : Vertices[index].Point == Vertices[(index + 1) % Vertices.Count].Point ? SegmentType.Coincident
            : Vertices[index].Bulge != 0 ? SegmentType.Arc : SegmentType.Line;

        public LineSegment2d GetLineSegment2dAt(int index) => new LineSegment2d(Vertices[index].Point, Vertices[(index + 1) % Vertices.Count].Point);
        public LineSegment3d GetLineSegmentAt(int index) => new LineSegment3d(GetPoint3dAt(index), GetPoint3dAt((index + 1) % Vertices.Count));
        public CircularArc3d GetArcSegmentAt(int index)
        {
            if (GetSegmentType(index) != SegmentType.Arc) throw new Exception(ErrorStatus.WrongObjectType);
            var s = SegAt(index);
            return new CircularArc3d(s.C, s.Sw > 0 ? s.N : -s.N, s.R, s.A, s.B);
        }

        private Seg SegAt(int i)
        {
            Point2d a = Vertices[i].Point, b = Vertices[(i + 1) % Vertices.Count].Point;
            double bulge = Vertices[i].Bulge;
            if (bulge == 0 || a == b) return Seg.Line(ToWcs(a), ToWcs(b), i, i + 1);
            var d = b - a; double len = d.Length, off = len * (1 - bulge * bulge) / (4 * bulge);
            var c = new Point2d((a.X + b.X) / 2 - d.Y / len * off, (a.Y + b.Y) / 2 + d.X / len * off);
            double r = len * (1 + bulge * bulge) / (4 * Math.Abs(bulge));
            return Seg.ArcOf(ToWcs(c), Normal, r, Math.Atan2(a.Y - c.Y, a.X - c.X), 4 * Math.Atan(bulge), i, i + 1);
        }

        internal override List<Seg> Segs() => Enumerable.Range(0, SegmentCount).Select(SegAt).ToList();
        public override Point3d StartPoint { get => Vertices.Count == 0 ? Point3d.Origin : GetPoint3dAt(0); set => SetPointAt(0, new Point2d(value.X, value.Y)); }
        public override Point3d EndPoint { get => Vertices.Count == 0 ? Point3d.Origin : GetPoint3dAt(Closed ? 0 : Vertices.Count - 1); set => SetPointAt(Vertices.Count - 1, new Point2d(value.X, value.Y)); }
        internal override IEnumerable<Point3d> ExtentPoints() => Vertices.Count == 1 ? new[] { GetPoint3dAt(0) } : base.ExtentPoints();

        public override void TransformBy(Matrix3d m)
        {
            var points = Enumerable.Range(0, Vertices.Count).Select(i => GetPoint3dAt(i).TransformBy(m)).ToList();
            var (_, n, scale) = Turn(0, Normal, m);
            bool mirrored = m.Determinant3 < 0;
            Normal = n;
            var toPlane = Matrix3d.WorldToPlane(n);
            for (int i = 0; i < points.Count; i++)
            {
                var q = points[i].TransformBy(toPlane);
                Elevation = q.Z;
                Set(i, v => new Vertex { Point = new Point2d(q.X, q.Y), Bulge = mirrored ? -v.Bulge : v.Bulge, StartWidth = v.StartWidth * scale, EndWidth = v.EndWidth * scale });
            }
        }
    }

    /// <summary>Fit-point spline; the stand-in takes its shape as the straight pieces between the fit points.</summary>
    public class Spline : Curve
    {
        internal List<Point3d> FitPoints = new List<Point3d>();
        public Spline() { }
        /// <summary>An order outside 2..26 gives an empty spline, as a bad argument gives the default one.</summary>
        public Spline(Point3dCollection fitPoints, int order, double fitTolerance)
        {
            // fitTolerance is never used, so the shape ignores it, while AutoCAD uses it to let
            // the spline pass within that distance of the fit points.
            if (order < 2 || order > 26) return;
            FitPoints = fitPoints.ToList();
        }
        internal override List<Seg> Segs() => Enumerable.Range(0, Math.Max(0, FitPoints.Count - 1)).Select(i => Seg.Line(FitPoints[i], FitPoints[i + 1], i, i + 1)).ToList();
        public override void TransformBy(Matrix3d m) => FitPoints = FitPoints.Select(p => p.TransformBy(m)).ToList();
    }

    public class Mline : Entity
    {
        internal List<Point3d> Vertices = new List<Point3d>();
        public ObjectId Style { get; set; }
        public double Scale { get; set; } = 1;
        public MlineJustification Justification { get; set; } = MlineJustification.Zero;
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public int NumberOfVertices => Vertices.Count;
        public Point3d VertexAt(int index) => Vertices[index];
        public void AppendSegment(Point3d newVertex) => Vertices.Add(newVertex);
        public void RemoveLastSegment(Point3d lastVertex) { if (Vertices.Count > 0) Vertices.RemoveAt(Vertices.Count - 1); }
        /// <summary>Closest point on the line through the vertices.</summary>
        public Point3d GetClosestPointTo(Point3d givenPoint, bool extend, bool excludeCaps)
        {
            // extend and excludeCaps are ignored: the result always lies on the straight pieces
            // between the first and last vertex. AutoCAD honours both flags.
            if (Vertices.Count == 1) return Vertices[0];
            return Enumerable.Range(0, Vertices.Count - 1).Select(i => Seg.Line(Vertices[i], Vertices[i + 1], 0, 1))
                .Select(s => s.At(s.Closest(givenPoint, false))).OrderBy(p => p.DistanceTo(givenPoint)).First();
        }
        internal override void Defaults(Database d) { Style = d.CmlstyleID; Scale = d.Cmlscale; Justification = (MlineJustification)d.Cmljust; }
        public override void TransformBy(Matrix3d m) { Vertices = Vertices.Select(p => p.TransformBy(m)).ToList(); Normal = Normal.TransformBy(m).GetNormal(); }
        /// <summary>
        /// The extents are the vertices alone. The element offsets and Scale that widen a real
        /// multiline in AutoCAD are not included.
        /// </summary>
        internal override IEnumerable<Point3d> ExtentPoints() => Vertices;
    }

    public class BlockTableRecord : SymbolTableRecord, IEnumerable
    {
        public const string ModelSpace = "*Model_Space";
        public const string PaperSpace = "*Paper_Space";
        /// <summary>A dynamic property the block offers its references, with its default value.</summary>
        internal struct DynamicProperty { public string Name; public DynamicBlockReferencePropertyUnitsType UnitsType; public bool ReadOnly; public string Value; }
        internal List<ObjectId> Entities = new List<ObjectId>();
        internal List<DynamicProperty> DynamicProperties = new List<DynamicProperty>();
        public Point3d Origin { get; set; }
        public AnnotativeStates Annotative { get; set; } = AnnotativeStates.False;
        public bool HasAttributeDefinitions => Entities.Any(i => !i.IsErased && i.obj is AttributeDefinition);
        public bool IsLayout => Name.StartsWith(ModelSpace, StringComparison.OrdinalIgnoreCase) || Name.StartsWith(PaperSpace, StringComparison.OrdinalIgnoreCase);
        public bool IsAnonymous => Name.StartsWith("*") && !IsLayout;
        public bool IsDynamicBlock => DynamicProperties.Count > 0;
        public ObjectId AppendEntity(Entity entity)
        {
            (db ?? throw new Exception(ErrorStatus.InvalidInput)).Add(entity, this);
            Entities.Add(entity.ObjectId);
            return entity.ObjectId;
        }
        public IEnumerator GetEnumerator() => Entities.Where(i => !i.IsErased).GetEnumerator();
    }

    public class BlockReference : Entity
    {
        internal struct DynamicValue { public string Name; public string Value; }
        internal List<ObjectId> Attributes = new List<ObjectId>();
        internal List<DynamicValue> DynamicValues = new List<DynamicValue>();
        internal BlockReference() { }
        public BlockReference(Point3d position, ObjectId blockTableRecord) { Position = position; BlockTableRecord = blockTableRecord; }
        public Point3d Position { get; set; }
        public double Rotation { get; set; }
        public Scale3d ScaleFactors { get; set; } = new Scale3d(1);
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public ObjectId BlockTableRecord { get; set; }
        /// <summary>
        /// This is always the same record as BlockTableRecord. In AutoCAD, a dynamic block
        /// reference whose properties were changed points BlockTableRecord at an anonymous block
        /// and this property at the original definition.
        /// </summary>
        public ObjectId DynamicBlockTableRecord => BlockTableRecord;
        internal BlockTableRecord Definition => BlockTableRecord.obj as BlockTableRecord;
        public string Name => Definition?.Name ?? "";
        public bool IsDynamicBlock => Definition?.IsDynamicBlock == true;
        public AttributeCollection AttributeCollection => new AttributeCollection(this);
        public DynamicBlockReferencePropertyCollection DynamicBlockReferencePropertyCollection => new DynamicBlockReferencePropertyCollection(this);
        /// <summary>Block coordinates → world: scale, rotate in the plane of Normal, move to Position (the block's Origin goes there).</summary>
        public Matrix3d BlockTransform => Matrix3d.Displacement(Position - Point3d.Origin) * Matrix3d.PlaneToWorld(Normal)
            * Matrix3d.Rotation(Rotation, Vector3d.ZAxis, Point3d.Origin) * Matrix3d.Scaling(ScaleFactors, Point3d.Origin)
            * Matrix3d.Displacement(Point3d.Origin - (Definition?.Origin ?? Point3d.Origin));

        /// <summary>Moves the reference and its attributes.</summary>
        public override void TransformBy(Matrix3d m)
        {
            var (a, n, s) = Turn(Rotation, Normal, m);
            Position = Position.TransformBy(m); Rotation = a; Normal = n;
            ScaleFactors = new Scale3d(ScaleFactors.X * s, ScaleFactors.Y * s, ScaleFactors.Z * s);
            foreach (var id in Attributes.Where(i => !i.IsErased)) ((Entity)id.obj).TransformBy(m);
        }

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            var block = Definition;
            var inner = block == null ? new List<Point3d>() : block.Entities.Where(i => !i.IsErased && !(i.obj is AttributeDefinition))
                .SelectMany(i => ((Entity)i.obj).ExtentPoints()).ToList();
            var m = BlockTransform;
            return inner.Count == 0 ? new[] { Position } : Extents3d.Of(inner).Corners().Select(p => p.TransformBy(m))
                .Concat(Attributes.Where(i => !i.IsErased).SelectMany(i => ((Entity)i.obj).ExtentPoints()));
        }
    }

    public class AttributeCollection : IEnumerable
    {
        private readonly BlockReference owner;
        internal AttributeCollection(BlockReference owner) { this.owner = owner; }
        public ObjectId AppendAttribute(AttributeReference attributeToAdd)
        {
            (owner.db ?? throw new Exception(ErrorStatus.InvalidInput)).Add(attributeToAdd, owner);
            owner.Attributes.Add(attributeToAdd.ObjectId);
            return attributeToAdd.ObjectId;
        }
        public IEnumerator GetEnumerator() => owner.Attributes.Where(i => !i.IsErased).GetEnumerator();
    }

    public class DynamicBlockReferenceProperty
    {
        private readonly BlockReference owner;
        private readonly BlockTableRecord.DynamicProperty definition;
        internal DynamicBlockReferenceProperty(BlockReference owner, BlockTableRecord.DynamicProperty definition) { this.owner = owner; this.definition = definition; }
        public string PropertyName => definition.Name;
        public bool ReadOnly => definition.ReadOnly;
        public DynamicBlockReferencePropertyUnitsType UnitsType => definition.UnitsType;
        /// <summary>A double for angles, distances and areas, else text.</summary>
        public object Value
        {
            get
            {
                var s = owner.DynamicValues.Where(v => v.Name == definition.Name).Select(v => v.Value).DefaultIfEmpty(definition.Value).First() ?? "";
                return UnitsType == DynamicBlockReferencePropertyUnitsType.NoUnits ? s : double.Parse(s == "" ? "0" : s, CultureInfo.InvariantCulture);
            }
            set
            {
                if (ReadOnly) throw new Exception(ErrorStatus.InvalidInput);
                owner.DynamicValues.RemoveAll(v => v.Name == definition.Name);
                owner.DynamicValues.Add(new BlockReference.DynamicValue { Name = definition.Name, Value = Convert.ToString(value, CultureInfo.InvariantCulture) });
            }
        }
    }

    public class DynamicBlockReferencePropertyCollection : IEnumerable<DynamicBlockReferenceProperty>
    {
        private readonly List<DynamicBlockReferenceProperty> items;
        internal DynamicBlockReferencePropertyCollection(BlockReference owner) =>
            items = (owner.Definition?.DynamicProperties ?? new List<BlockTableRecord.DynamicProperty>()).Select(d => new DynamicBlockReferenceProperty(owner, d)).ToList();
        public IEnumerator<DynamicBlockReferenceProperty> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DBText : Entity
    {
        internal const double CharWidth = 0.8;
        public string TextString { get; set; } = "";
        public double Height { get; set; } = 2.5;
        public Point3d Position { get; set; }
        public Point3d AlignmentPoint { get; set; }
        public double Rotation { get; set; }
        public AttachmentPoint Justification { get; set; } = AttachmentPoint.BaseLeft;
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public override void TransformBy(Matrix3d m)
        {
            var (a, n, s) = Turn(Rotation, Normal, m);
            Position = Position.TransformBy(m); AlignmentPoint = AlignmentPoint.TransformBy(m); Rotation = a; Normal = n; Height *= s;
        }
        /// <summary>
        /// The box always starts at Position, and Justification and AlignmentPoint are ignored. The
        /// width is estimated from the character count; for example, "ABC" at height 2.5 gives 3 ×
        /// 2.5 × 0.8 = 6. AutoCAD measures the font and places the box by the justification.
        /// </summary>
        internal override IEnumerable<Point3d> ExtentPoints()
        {
            var m = Matrix3d.Displacement(Position - Point3d.Origin) * Matrix3d.PlaneToWorld(Normal) * Matrix3d.Rotation(Rotation, Vector3d.ZAxis, Point3d.Origin);
            double w = (TextString ?? "").Length * Height * CharWidth;
            return new[] { new Point3d(0, 0, 0), new Point3d(w, 0, 0), new Point3d(0, Height, 0), new Point3d(w, Height, 0) }.Select(p => p.TransformBy(m));
        }
    }

    public class AttributeDefinition : DBText
    {
        public string Tag { get; set; } = "";
        public bool Constant { get; set; }
        public bool IsMTextAttributeDefinition { get; set; }
    }

    public class AttributeReference : DBText
    {
        public string Tag { get; set; } = "";
        public bool IsMTextAttribute { get; private set; }
        /// <summary>The attribute's text as multiline text (paragraphs \P), for a multiline attribute.</summary>
        public MText MTextAttribute
        {
            get => new MText { Contents = (TextString ?? "").Replace("\r\n", "\\P").Replace("\n", "\\P"), TextHeight = Height, Location = Position, Rotation = Rotation, Normal = Normal };
            set { TextString = value.Text.Replace("\n", Environment.NewLine); IsMTextAttribute = true; }
        }
        /// <summary>Takes the definition's text and properties, placed by the block transform.</summary>
        public void SetAttributeFromBlock(AttributeDefinition attributeDefinition, Matrix3d blockTransform)
        {
            var d = attributeDefinition;
            Tag = d.Tag; TextString = d.TextString; Height = d.Height; Position = d.Position; AlignmentPoint = d.AlignmentPoint; Rotation = d.Rotation;
            Justification = d.Justification; Normal = d.Normal;
            IsMTextAttribute = d.IsMTextAttributeDefinition; layer = d.layer; linetype = d.linetype; Color = d.Color; LineWeight = d.LineWeight;
            TransformBy(blockTransform);
        }
    }

    public class MText : Entity
    {
        public string Contents { get; set; } = "";
        public double TextHeight { get; set; } = 2.5;
        public Point3d Location { get; set; }
        public AttachmentPoint Attachment { get; set; } = AttachmentPoint.TopLeft;
        public double Rotation { get; set; }
        public double Width { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        /// <summary>Contents without formatting codes, paragraphs as line breaks.</summary>
        public string Text => Plain(Contents);
        private string[] Lines => Text.Split('\n');
        /// <summary>Estimated from the character count (no fonts here): 0.8 × height per character of the longest line.</summary>
        public double ActualWidth => Lines.Max(l => l.Length) * TextHeight * DBText.CharWidth;
        /// <summary>
        /// This is an estimate, not a font measurement. One line gives TextHeight, and each further
        /// line adds 5/3 of it; for example, two lines at 2.5 give 2.5 × 8 / 3 ≈ 6.67.
        /// </summary>
        internal double ActualHeight => TextHeight * (Lines.Length * 5 - 2) / 3.0;
        internal static string Plain(string s) => Regex.Replace(Regex.Replace((s ?? "").Replace("\\P", "\n"), @"\\[A-Za-z][^;\\{}]*;|\\[LlOoKk]", ""), @"[{}]", "");
        public override void TransformBy(Matrix3d m)
        {
            var (a, n, s) = Turn(Rotation, Normal, m);
            Location = Location.TransformBy(m); Rotation = a; Normal = n; TextHeight *= s; Width *= s;
        }
        internal override IEnumerable<Point3d> ExtentPoints()
        {
            int k = (int)Attachment - 1;
            double w = Math.Max(Width, ActualWidth), h = ActualHeight, x = -w * (k % 3) / 2, y = h * (k / 3) / 2;
            var m = Matrix3d.Displacement(Location - Point3d.Origin) * Matrix3d.PlaneToWorld(Normal) * Matrix3d.Rotation(Rotation, Vector3d.ZAxis, Point3d.Origin);
            return new[] { new Point3d(x, y, 0), new Point3d(x + w, y, 0), new Point3d(x, y - h, 0), new Point3d(x + w, y - h, 0) }.Select(p => p.TransformBy(m));
        }
    }

    /// <summary>Multileader with text content: leaders, their lines (vertex lists) and a dogleg per leader.</summary>
    public class MLeader : Entity
    {
        internal List<Point3d> Points = new List<Point3d>();
        internal List<int> PointLine = new List<int>();
        internal List<int> LineLeader = new List<int>();
        internal List<Vector3d> Doglegs = new List<Vector3d>();
        internal string TextContents = "";
        public ContentType ContentType { get; set; } = ContentType.MTextContent;
        public double TextHeight { get; set; } = 2.5;
        public double DoglegLength { get; set; } = 2.5;
        public int AddLeader() { Doglegs.Add(Vector3d.XAxis); return Doglegs.Count - 1; }
        public int AddLeaderLine(int leaderIndex) { LineLeader.Add(leaderIndex); return LineLeader.Count - 1; }
        public void AddFirstVertex(int leaderLineIndex, Point3d point)
        {
            int i = PointLine.IndexOf(leaderLineIndex);
            Points.Insert(i < 0 ? Points.Count : i, point); PointLine.Insert(i < 0 ? PointLine.Count : i, leaderLineIndex);
        }
        public void AddLastVertex(int leaderLineIndex, Point3d point)
        {
            int i = PointLine.LastIndexOf(leaderLineIndex) + 1;
            Points.Insert(i == 0 ? Points.Count : i, point); PointLine.Insert(i == 0 ? PointLine.Count : i, leaderLineIndex);
        }
        private Point3d GetLastVertex(int leaderLineIndex) => Points[PointLine.LastIndexOf(leaderLineIndex)];
        public void SetDogleg(int leaderIndex, Vector3d vector) => Doglegs[leaderIndex] = vector.GetNormal();
        /// <summary>End of the first leader line's dogleg.</summary>
        public Point3d TextLocation => LineLeader.Count == 0 || !PointLine.Contains(0) ? Point3d.Origin : GetLastVertex(0) + Doglegs[LineLeader[0]] * DoglegLength;
        public MText MText
        {
            get => new MText { Contents = TextContents, TextHeight = TextHeight, Location = TextLocation,
                Attachment = LineLeader.Count > 0 && Doglegs[LineLeader[0]].X < 0 ? AttachmentPoint.MiddleRight : AttachmentPoint.MiddleLeft };
            set { TextContents = value.Contents; TextHeight = value.TextHeight; }
        }
        public override void TransformBy(Matrix3d m)
        {
            double s = Vector3d.XAxis.TransformBy(m).Length;
            Points = Points.Select(p => p.TransformBy(m)).ToList(); Doglegs = Doglegs.Select(v => v.TransformBy(m).GetNormal()).ToList();
            TextHeight *= s; DoglegLength *= s;
        }
        internal override IEnumerable<Point3d> ExtentPoints() => Points.Concat(TextContents == "" ? new Point3d[0] : MText.ExtentPoints());
    }

    public abstract class Dimension : Entity
    {
        public ObjectId DimensionStyle { get; set; }
        public double Dimlfac { get; set; } = 1;
        public double Dimtxt { get; set; } = 2.5;
        internal override void Defaults(Database d) => DimensionStyle = d.Dimstyle;
    }

    public class AlignedDimension : Dimension
    {
        public Point3d XLine1Point { get; set; }
        public Point3d XLine2Point { get; set; }
        public Point3d DimLinePoint { get; set; }
        public override void TransformBy(Matrix3d m) { XLine1Point = XLine1Point.TransformBy(m); XLine2Point = XLine2Point.TransformBy(m); DimLinePoint = DimLinePoint.TransformBy(m); }
        /// <summary>
        /// Only the two extension-line points and their feet on the dimension line count. AutoCAD's
        /// extents also take in the dimension text and arrowheads.
        /// </summary>
        internal override IEnumerable<Point3d> ExtentPoints()
        {
            var dir = (XLine2Point - XLine1Point).GetNormal();
            var w = DimLinePoint - XLine1Point; var off = w - dir * w.DotProduct(dir);
            return new[] { XLine1Point, XLine2Point, XLine1Point + off, XLine2Point + off };
        }
    }

    public class RotatedDimension : Dimension
    {
        public double Rotation { get; set; }
        public Point3d XLine1Point { get; set; }
        public Point3d XLine2Point { get; set; }
        public Point3d DimLinePoint { get; set; }
        private Vector3d Dir => new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0);
        public override void TransformBy(Matrix3d m)
        {
            Rotation = Turn(Rotation, Vector3d.ZAxis, m).angle;
            XLine1Point = XLine1Point.TransformBy(m); XLine2Point = XLine2Point.TransformBy(m); DimLinePoint = DimLinePoint.TransformBy(m);
        }
        /// <summary>
        /// As with the aligned dimension, only the definition points and their projections onto the
        /// line through DimLinePoint at Rotation count. Text and arrowheads, which AutoCAD includes
        /// in the extents, add nothing here.
        /// </summary>
        internal override IEnumerable<Point3d> ExtentPoints()
        {
            Point3d OnLine(Point3d p) => DimLinePoint + Dir * (p - DimLinePoint).DotProduct(Dir);
            return new[] { XLine1Point, XLine2Point, OnLine(XLine1Point), OnLine(XLine2Point) };
        }
    }
}
