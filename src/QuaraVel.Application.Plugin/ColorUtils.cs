/*
 * Gets and sets an entity's color in the active drawing, each call in its own transaction. Both do
 * nothing when no document is active or the id is not an entity; the getter returns null in those
 * cases.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;

namespace QuaraVel.Application.Plugin
{
    public static class ColorUtils
    {
        public static Color GetEntityColor(ObjectId id)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
            {
                return null;
            }
            // Reading needs no document lock, and the transaction is disposed without a commit.
            using (Transaction trans = doc.Database.TransactionManager.StartTransaction())
            {
                Entity ent = trans.GetObject(id, OpenMode.ForRead) as Entity;
                return ent?.Color;
            }
        }

        public static void SetEntityColor(ObjectId id, Color color)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
            {
                return;
            }
            using (doc.LockDocument())
            {
                using (Transaction trans = doc.Database.TransactionManager.StartTransaction())
                {
                    Entity ent = trans.GetObject(id, OpenMode.ForWrite) as Entity;
                    if (ent == null)
                    {
                        // An explicit abort ends the write transaction with the database untouched
                        // when the id is not an entity.
                        trans.Abort();
                        return;
                    }
                    ent.Color = color;
                    trans.Commit();
                }
            }
        }
    }
}
