/*
 * Places one MText object in the current space of the active document. Its rotation is given as a
 * world-coordinate angle and is converted against the current user coordinate system before the
 * entity is appended and committed under the document lock.
 */
namespace QuaraVel.Application.Plugin
{
    using Autodesk.AutoCAD.ApplicationServices.Core;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.EditorInput;
    using Autodesk.AutoCAD.Geometry;

    public static class MtextUtils
    {
        public static void InsertMText(Point3d location, string contents, AttachmentPoint attachment = AttachmentPoint.MiddleLeft, double textRotationWCS = 0.0)
        {
            MText entity = new MText();
            entity.SetDatabaseDefaults();
            // The fixed height of 2.5 and the other values are set after SetDatabaseDefaults, so
            // they replace the defaults.
            entity.TextHeight = 2.5;
            entity.Attachment = attachment;
            entity.Contents = contents;
            entity.Location = location;
            entity.Rotation = GetTextRotationUCS(textRotationWCS);
            Autodesk.AutoCAD.ApplicationServices.Document mdiActiveDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (mdiActiveDocument.LockDocument())
            {
                using (Transaction transaction = mdiActiveDocument.Database.TransactionManager.StartTransaction())
                {
                    (transaction.GetObject(mdiActiveDocument.Database.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord).AppendEntity(entity);
                    transaction.AddNewlyCreatedDBObject(entity, true);
                    transaction.Commit();
                }
            }
        }

        private static double GetTextRotationUCS(double textRotationWCS)
        {
            Editor editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            Vector3d xAxisWCS = new Vector3d(1.0, 0.0, 0.0);
            Vector3d normal = new Vector3d(0.0, 0.0, 1.0);
            Vector3d xaxis = editor.CurrentUserCoordinateSystem.CoordinateSystem3d.Xaxis;
            // Subtracts the angle from world X to the UCS X-axis, measured counterclockwise about
            // world Z, in radians. Example: if the UCS X-axis lies along world Y, GetAngleTo gives
            // π/2, so a world angle of 0 becomes −π/2.
            return (textRotationWCS - xAxisWCS.GetAngleTo(xaxis, normal));
        }
    }
}
