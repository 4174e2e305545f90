/*
 * Interactively draws a lightweight polyline made of straight and arc segments that follows the
 * cursor, then appends it to the current space. The polyline always ends with one moving vertex.
 * Sampler reads a cursor point or a keyword, and Update bends the segment into that vertex and
 * moves the vertex to the cursor. AddDummyVertex fixes the moving vertex in place by appending a
 * new one after it. Keywords only change the _isArcSeg mode or set the IsUndoing, IsFinishing and
 * IsSwitchedToSelectMode flags, which are exposed for the caller to read after each drag.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using QuaraVel.Resources;
using System;
using System.Linq;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace QuaraVel.Application.Plugin
{
    public class BulgePolyJig : EntityJig
    {
        /// <summary>
        /// Last cursor point accepted by Sampler, where Update places the moving vertex; getting
        /// the same point again makes Sampler return NoChange, so no redraw happens.
        /// </summary>
        private Point3d _tempPoint;
        /// <summary>
        /// Plane through the world origin with the UCS Z axis as its normal; cursor points are
        /// converted to 2D in it, which matches the polyline's Normal and Elevation.
        /// </summary>
        private readonly Plane _plane;
        /// <summary>
        /// True while new segments are drawn as arcs; keywords set it, and RemoveLastVertex derives
        /// it again from the remaining bulges.
        /// </summary>
        private bool _isArcSeg;
        private readonly Matrix3d _ucs;

        /// <summary>
        /// IsUndoing and IsFinishing are reset at the start of every Sampler call, but
        /// IsSwitchedToSelectMode is not reset there.
        /// </summary>
        public bool IsUndoing { get; private set; }
        public bool IsSwitchedToSelectMode { get; private set; }
        public bool IsFinishing { get; private set; }

        public Polyline Polyline
        {
            get { return Entity as Polyline; }
            private set { }
        }

        public BulgePolyJig(Matrix3d ucs)
            : base(new Polyline())
        {
            _ucs = ucs;

            var cs = ucs.CoordinateSystem3d;
            var normal = cs.Zaxis;
            _plane = new Plane(Point3d.Origin, normal);
            var pl = Entity as Polyline;
            pl.SetDatabaseDefaults();
            pl.Normal = normal;

            // The vector from the UCS origin to its projection on the plane is as long as the
            // origin's distance from the plane, and its direction gives the sign. Example: UCS
            // origin (0,0,5) with normal +Z projects to (0,0,0), so the vector (0,0,-5) points
            // against the normal and Elevation is 5.
            var vector = cs.Origin.Project(_plane, normal) - cs.Origin;
            pl.Elevation = vector.IsCodirectionalTo(normal) ?
                -vector.Length :
                vector.Length;
            // The polyline starts with only the moving vertex, so the first Sampler call asks for
            // the start point.
            AddDummyVertex();
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            var jppOptions = new JigPromptPointOptions();
            jppOptions.UserInputControls = (UserInputControls.Accept3dCoordinates |
              UserInputControls.NoNegativeResponseAccepted |
              UserInputControls.NullResponseAccepted);

            IsUndoing = false;
            IsFinishing = false;

            // Get the start point first
            var pl = Entity as Polyline;
            // With only the moving vertex there is no base point yet, and this is the only prompt
            // that sets up the Select keyword.
            if (pl.NumberOfVertices == 1)
            {
                var keywordSelect = Res_Strings.ed_key_Select;
                var keywords = String.Format(Environment.NewLine + Res_Strings.ed_SpecifyFirstPointOr, keywordSelect);
                jppOptions.SetMessageAndKeywords(keywords, keywordSelect);
            }
            else if (pl.NumberOfVertices > 1)
            {
                // The second-to-last vertex is the last fixed point, so it serves as the base of
                // the rubber-band line.
                var p = pl.GetPoint3dAt(pl.NumberOfVertices - 2);
                jppOptions.UseBasePoint = true;
                jppOptions.BasePoint = p;
                // The current segment mode picks both the message and the keyword list.
                var keyword = _isArcSeg ? Environment.NewLine + Res_Strings.ed_plineEndPointOfArc : Environment.NewLine + Res_Strings.ed_NextPoint;
                var keywords = _isArcSeg ? Res_Strings.ed_LinearUndo : Res_Strings.ed_ArcUndo;
                jppOptions.SetMessageAndKeywords(keyword, keywords);
            }
            else
            {
                // A polyline with no vertices at all, for example after RemoveLastVertex has
                // emptied it, cancels the drag.
                return SamplerStatus.Cancel;
            }

            PromptPointResult ppr = prompts.AcquirePoint(jppOptions);
            // A keyword only records state and returns OK, so Update redraws at the unchanged
            // cursor point, now using the new mode.
            if (ppr.Status == PromptStatus.Keyword)
            {
                // Keywords are matched ignoring case by upper-casing both sides; UNDO and OK are
                // literal strings, and the others come from resources.
                if (ppr.StringResult.ToUpper() == Res_Strings.ed_Arc.ToUpper())
                {
                    _isArcSeg = true;
                }
                else if (ppr.StringResult.ToUpper() == Res_Strings.ed_Linear.ToUpper())
                {
                    _isArcSeg = false;
                }
                else if (ppr.StringResult.ToUpper() == "UNDO")
                {
                    IsUndoing = true;
                }
                else if (ppr.StringResult.ToUpper() == "OK")
                {
                    IsFinishing = true;
                }
                else if (ppr.StringResult.ToUpper() == Res_Strings.ed_key_Select.ToUpper())
                {
                    IsSwitchedToSelectMode = true;
                }
                return SamplerStatus.OK;
            }
            else if (ppr.Status == PromptStatus.OK)
            {
                if (_tempPoint == ppr.Value)
                {
                    return SamplerStatus.NoChange;
                }
                else
                {
                    _tempPoint = ppr.Value;
                    return SamplerStatus.OK;
                }
            }
            else
            {
                // Any other status, including the empty response the options accept, ends the drag
                // with Cancel.
                return SamplerStatus.Cancel;
            }
        }

        protected override bool Update()
        {
            var pl = (Entity as Polyline);

            // Are we doing arcs or lines?
            if (_isArcSeg)
            {

                // We'll compute the bulge
                // to put the vertex at the
                // current cursor position
                var vertexIndex = pl.NumberOfVertices - 2;
                // The segment from this last fixed vertex to the moving vertex is the one that
                // receives the bulge.
                var pt = pl.GetPoint3dAt(vertexIndex);

                // Grab the tangent from the last vertex
                Vector3d dir;
                // The first segment has no segment before it, so a fixed diagonal direction is
                // used as the reference.
                if (pl.NumberOfVertices < 3)
                {
                    dir = new Vector3d(1.0, 1.0, 0.0);
                }
                else if (pl.GetBulgeAt(pl.NumberOfVertices - 3) != 0.0)
                {
                    // When the previous segment is an arc, the reference is that arc's tangent at
                    // the shared vertex, reversed.
                    dir = pl.GetArcSegmentAt(pl.NumberOfVertices - 3).GetTangent(pt).Direction.MultiplyBy(-1.0);
                }
                else
                {
                    var previousPoint = pl.GetPoint3dAt(pl.NumberOfVertices - 3);
                    // When the previous segment is straight, the reference is its direction from
                    // the previous vertex to pt.
                    dir = new Vector3d(pt.X - previousPoint.X, pt.Y - previousPoint.Y, pt.Z - previousPoint.Z);
                }

                // Set the bulge
                var bulge = Math.Tan(ComputeAngle(pt, _tempPoint, dir, _ucs) * 0.5);
                // The bulge is tan(θ/2), where θ is the angle from the reference direction to the
                // chord, so θ is a quarter of the arc's included angle. Example: with reference
                // (1,0,0) and a chord from (0,0) to (0,2) in the world UCS, θ = π/2 and the bulge
                // is 1, a half circle.
                pl.SetBulgeAt(pl.NumberOfVertices - 2, bulge);
            }
            else
            {
                // Straight line segments are easy: just set the
                // bulge to 0 (if more than one vertex set)
                if (pl.NumberOfVertices > 1)
                {
                    pl.SetBulgeAt(pl.NumberOfVertices - 2, 0);
                }
            }

            //convert the point to 2D, as lightweight
            //polylines in AutoCAD are 2D anyway

            pl.SetPointAt(pl.NumberOfVertices - 1, _tempPoint.Convert2d(_plane));
            return true;
        }

        public void AddDummyVertex()
        {
            var pl = Entity as Polyline;
            // The old moving vertex stays where the cursor left it and becomes fixed; the next
            // Update moves the new (0,0) vertex to the cursor.
            pl.AddVertexAt(pl.NumberOfVertices, new Point2d(0, 0), 0.0, 0.0, 0.0);
        }

        public void RemoveLastVertex()
        {
            var pl = Entity as Polyline;
            if (pl.NumberOfVertices > 0)
            {
                // The vertex before the removed one becomes the moving vertex, and the next Update
                // moves it to the cursor.
                pl.RemoveVertexAt(pl.NumberOfVertices - 1);
            }
            //верни _isArcSeg в то состояние, какое должно быть
            if (pl.NumberOfVertices >= 2)
            {
                // Arc mode resumes if the segment ending at the new last vertex is an arc. With
                // fewer than two vertices line mode is restored.
                var bulge = pl.GetBulgeAt(pl.NumberOfVertices - 2);
                _isArcSeg = bulge != 0;
            }
            else
            {
                _isArcSeg = false;
            }
        }

        public string Append()
        {
            var acCurDb = HostApplicationServices.WorkingDatabase;
            string handle;
            // The active document is locked so the database can be written, and the polyline goes
            // into whichever space is current.
            using (AcadApp.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction ts = acCurDb.TransactionManager.StartTransaction())
                {
                    var btr = ts.GetObject(acCurDb.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
                    // After AppendEntity and AddNewlyCreatedDBObject, the database owns the jig's
                    // polyline; the handle is returned as its hexadecimal string.
                    handle = btr.AppendEntity(Polyline).Handle.ToString();
                    ts.AddNewlyCreatedDBObject(Polyline, true);
                    ts.Commit();
                }
            }
            return handle;
        }

        /// <summary>
        /// Matches Math.Atan2 except that for negative x it returns atan(y/x) − π, which can differ
        /// from Atan2 by 2π; for example (1, −1) gives −5π/4 instead of 3π/4. Update halves the
        /// angle before taking tan, so the offset becomes π and the bulge is unchanged.
        /// </summary>
        private static double Atan(double y, double x)
        {
            if (x > 0)
            {
                return Math.Atan(y / x);
            }
            else if (x < 0)
            {
                return Math.Atan(y / x) - Math.PI;
            }
            else //x==0
            {
                if (y > 0)
                {
                    return Math.PI / 2;
                }
                else if (y < 0)
                {
                    return -Math.PI / 2;
                }
                else //y==0
                {
                    return 0;
                }
            }                              
        }

        //Functions for computing the bulge
        //between two points and a reference
        //X-direction vector
        private static double ComputeAngle(
          Point3d startPoint, Point3d endPoint,
          Vector3d xdir, Matrix3d ucs)
        {
            // Half the chord; the halving does not change the angle computed below.
            var orig = new Vector3d(
              (endPoint.X - startPoint.X) / 2.0,
              (endPoint.Y - startPoint.Y) / 2.0,
              (endPoint.Z - startPoint.Z) / 2.0);

            double dotP = orig.DotProduct(xdir);
            var v = Vector3d.ZAxis;
            // The transformed Z axis crossed with xdir is xdir turned 90° in the drawing plane, so
            // Atan returns the signed angle from xdir to the chord about that axis.
            v = v.TransformBy(ucs);
            return Atan(
              orig.DotProduct(v.CrossProduct(xdir)),
              dotP
            );
        }
    }
}
