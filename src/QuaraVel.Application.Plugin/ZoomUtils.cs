/*
 * Zooms the active AutoCAD editor to a region. ZoomToEntity reads an entity's geometric extents
 * from its handle, enlarges them tenfold about their midpoint and passes them to Zoom. Zoom
 * substitutes drawing extents when given two origin corners, maps the box into view coordinates
 * and sets the current view's center and size.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
// ReSharper disable once CheckNamespace
namespace QuaraVel.Application.Plugin;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

public static class ZoomUtils
{
    public static void ZoomToEntity(string handle)
    {
        var entityExtents = GetEntityExtents(Converter.ToObjectId(handle));

        var midPoint = CalculateMidPoint(entityExtents.MinPoint, entityExtents.MaxPoint);
            
        // Scaling by 10 about the midpoint keeps the center in place, so extents (0,0)-(2,1)
        // become (-9,-4.5)-(11,5.5).
        entityExtents.TransformBy(Matrix3d.Scaling(10, midPoint));
            
        // An origin center with factor 1 makes Zoom fit the view to these extents rather than
        // recenter it.
        Zoom(entityExtents.MinPoint, entityExtents.MaxPoint, Point3d.Origin, 1);
    }

    private static Extents3d GetEntityExtents(ObjectId id)
    {
        using (var trans = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
        {
            return (trans.GetObject(id, OpenMode.ForRead) as Entity)!.GeometricExtents;
        }
    }

    private static Point3d CalculateMidPoint(Point3d p1, Point3d p2)
    {
        var x = (p1.X + p2.X) / 2;
        var y = (p1.Y + p2.Y) / 2;
        var z = (p1.Z + p2.Z) / 2;

        return new Point3d(x,y,z);
    }

    public static void Zoom(Point3d pMin, Point3d pMax, Point3d pCenter, double dFactor)
    {
        var doc = Application.DocumentManager.MdiActiveDocument;
        var db = doc.Database;
        // In a layout, CVPORT 1 means paper space itself is current rather than a floating
        // viewport.
        var cvPort = Convert.ToInt32(Application.GetSystemVariable("CVPORT"));

        if (db.TileMode == true)
        {
            // Two origin corners request the whole drawing, so the model-space extents are
            // substituted.
            if (pMin.Equals(new Point3d()) && pMax.Equals(new Point3d()))
            {
                pMin = db.Extmin;
                pMax = db.Extmax;
            }
        }
        else
        {
            switch (cvPort)
            {
                case 1:
                {
                    if (pMin.Equals(new Point3d()) && pMax.Equals(new Point3d()))
                    {
                        pMin = db.Pextmin;
                        pMax = db.Pextmax;
                    }
                    break;
                }
                default:
                {
                    if (pMin.Equals(new Point3d()) && pMax.Equals(new Point3d()))
                    {
                        pMin = db.Extmin;
                        pMax = db.Extmax;
                    }

                    break;
                }
            }
        }
        using (var tr = db.TransactionManager.StartTransaction())
        {
            using (var view = doc.Editor.GetCurrentView())
            {
                Extents3d eExtents;
                // Builds the view-to-world transform from direction, target and twist; its inverse
                // maps world points into view coordinates.
                var viewTran = Matrix3d.PlaneToWorld(view.ViewDirection);


                viewTran = Matrix3d.Displacement(view.Target - Point3d.Origin) * viewTran;
                viewTran = Matrix3d.Rotation(-view.ViewTwist, view.ViewDirection, view.Target) * viewTran;

                // A non-origin center keeps the current view size and only recenters; the corners
                // become a view-sized box around it, so a center exactly at the origin cannot be
                // requested.
                if (pCenter.DistanceTo(Point3d.Origin) != 0.0)
                {
                    pMin = new Point3d(pCenter.X - (view.Width / 2), pCenter.Y - (view.Height / 2), 0);
                    pMax = new Point3d((view.Width / 2) + pCenter.X, (view.Height / 2) + pCenter.Y, 0);
                }

                using (var twoDLine = new Line(pMin, pMax))
                {
                   // Line bounds yield an ordered min/max box whichever corners pMin and pMax are.
                   eExtents = new Extents3d(twoDLine.Bounds!.Value.MinPoint, twoDLine.Bounds!.Value.MaxPoint);
                }

                var viewRatio = view.Width / view.Height;
                   
                viewTran = viewTran.Inverse();
                eExtents.TransformBy(viewTran);
               
                double width;
                double height;
                Point2d newCenter;

                if (pCenter.DistanceTo(Point3d.Origin) != 0.0)
                {
                    width = view.Width;
                    height = view.Height;
                    // The center is converted to view coordinates only when the factor is 0.
                    if (dFactor == 0.0)
                    {
                        pCenter = pCenter.TransformBy(viewTran);
                    }

                    newCenter = new Point2d(pCenter.X, pCenter.Y);
                }

                else
                {
                    width = eExtents.MaxPoint.X - eExtents.MinPoint.X;
                    height = eExtents.MaxPoint.Y - eExtents.MinPoint.Y;
                    newCenter = new Point2d((eExtents.MaxPoint.X + eExtents.MinPoint.X) * 0.5,
                        (eExtents.MaxPoint.Y + eExtents.MinPoint.Y) * 0.5);
                }

                // Raises the height to match the view's aspect ratio: width 20, height 10 and
                // ratio 1.5 give 20 > 15, so height becomes about 13.33.
                if (width > height * viewRatio)
                    height = width / viewRatio;

                // Factor 0 keeps the view size and only moves the center; other factors scale the
                // computed size.
                if (dFactor != 0.0)
                {
                    view.Height = height * dFactor;
                    view.Width = width * dFactor;
                }

                view.CenterPoint = newCenter;
                doc.Editor.SetCurrentView(view);
                tr.Commit();
            }
        }
    }
}
