/*
 * Reads and sets drawing properties of polylines, curves and multilines in the active document,
 * using one short transaction per call. Getters open objects read-only and return without
 * committing. Setters lock the document, open the object for write and commit, or abort when the
 * id is not of the expected type. Objects are found by ObjectId, except in GetPolylineLength,
 * which takes a handle string and turns it into an id through Converter.ToObjectId.
 */
namespace QuaraVel.Application.Plugin
{
    using Autodesk.AutoCAD.ApplicationServices.Core;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.Geometry;
    using QuaraVel.Resources;
    using System;

    public static class PolylineUtils
    {
        public static Tuple<ObjectId, Point3d, Point3d> GetPolylineStartEndCoordinates(ObjectId id)
        {
            Point3d startPoint;
            Point3d endPoint;
            using (Transaction transaction = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                // The id must refer to a Polyline: for any other object the as cast gives null and
                // reading StartPoint throws a NullReferenceException. The id is returned unchanged
                // as the first tuple item, beside the two points.
                Polyline polyline = transaction.GetObject(id, OpenMode.ForRead) as Polyline;
                startPoint = polyline.StartPoint;
                endPoint = polyline.EndPoint;
            }
            return new Tuple<ObjectId, Point3d, Point3d>(id, startPoint, endPoint);
        }

        public static double GetPolylineLength(string handle)
        {
            double length;
            using (Transaction transaction = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                // The handle string passes through Converter.ToObjectId, and the object must be a
                // Polyline. Length is its total length along all segments, in drawing units.
                length = (transaction.GetObject(Converter.ToObjectId(handle), OpenMode.ForRead) as Polyline).Length;
            }
            return length;
        }

        public static (string name, double scale) GetLineType(ObjectId id)
        {
            using (Transaction transaction = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                Polyline polyline = transaction.GetObject(id, OpenMode.ForRead) as Polyline;
                // Returns the linetype name and the per-object linetype scale as a named tuple;
                // the transaction is disposed after the tuple is built.
                return (polyline.Linetype, polyline.LinetypeScale);
            }
        }

        public static void SetLineType(ObjectId id, string lineType, double linetypeScale)
        {
            Autodesk.AutoCAD.ApplicationServices.Document mdiActiveDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (mdiActiveDocument == null)
            {
                return;
            }
            using (mdiActiveDocument.LockDocument())
            {
                using (Transaction transaction = mdiActiveDocument.Database.TransactionManager.StartTransaction())
                {
                    // An id that is not a Polyline aborts the transaction and leaves the object
                    // untouched; otherwise name and scale are set together in one commit.
                    Polyline polyline = transaction.GetObject(id, OpenMode.ForWrite) as Polyline;
                    if (polyline == null)
                    {
                        transaction.Abort();
                        return;
                    }
                    polyline.Linetype = lineType;
                    polyline.LinetypeScale = linetypeScale;
                    transaction.Commit();
                }
            }
        }

        public static LineWeight GetLineWeight(ObjectId id)
        {
            Autodesk.AutoCAD.ApplicationServices.Document mdiActiveDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (mdiActiveDocument == null)
            {
                return LineWeight.ByLayer;
            }
            using (Transaction transaction = mdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                // The object is cast to Curve rather than Polyline, so lines, arcs and other
                // curves work too. No active document and a non-curve id both yield
                // LineWeight.ByLayer, which the caller cannot tell apart from a real ByLayer
                // setting.
                Curve curve = transaction.GetObject(id, OpenMode.ForRead) as Curve;
                return (curve == null) ? LineWeight.ByLayer : curve.LineWeight;
            }
        }

        public static void SetLineWeight(ObjectId id, LineWeight lineWeight)
        {
            Autodesk.AutoCAD.ApplicationServices.Document mdiActiveDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (mdiActiveDocument == null)
            {
                return;
            }
            using (mdiActiveDocument.LockDocument())
            {
                using (Transaction transaction = mdiActiveDocument.Database.TransactionManager.StartTransaction())
                {
                    // Same pattern as SetLineType: a non-curve id aborts and nothing changes.
                    Curve curve = transaction.GetObject(id, OpenMode.ForWrite) as Curve;
                    if (curve == null)
                    {
                        transaction.Abort();
                        return;
                    }
                    curve.LineWeight = lineWeight;
                    transaction.Commit();
                }
            }
        }

        public static (ObjectId, string) GetMLineStyle(ObjectId mlineId)
        {
            // The DXF name of the id's class is checked before any transaction starts, so a
            // non-multiline id throws ArgumentException without opening anything.
            if (mlineId.ObjectClass.DxfName != "MLINE")
            {
                throw new ArgumentException();
            }
            using (Transaction transaction = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                Mline mline = transaction.GetObject(mlineId, OpenMode.ForRead) as Mline;
                // The Mline stores only the style's id, so the style record is opened to read its
                // name, and its own Id is returned beside the name.
                MlineStyle style = transaction.GetObject(mline.Style, OpenMode.ForRead) as MlineStyle;
                return (style.Id, style.Name);
            }
        }

        public static void SetMLineStyle(ObjectId mlineId, ObjectId styleId)
        {
            // Same up-front type check as GetMLineStyle; the style id is then assigned as given,
            // without being opened or checked.
            if (mlineId.ObjectClass.DxfName != "MLINE")
            {
                throw new ArgumentException();
            }
            Autodesk.AutoCAD.ApplicationServices.Document mdiActiveDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (mdiActiveDocument.LockDocument())
            {
                using (Transaction transaction = mdiActiveDocument.Database.TransactionManager.StartTransaction())
                {
                    (transaction.GetObject(mlineId, OpenMode.ForWrite) as Mline).Style = styleId;
                    transaction.Commit();
                }
            }
        }
    }
}
