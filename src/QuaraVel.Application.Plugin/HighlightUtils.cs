/*
 * Keeps at most one entity highlighted on screen. Each call first clears the entity highlighted by
 * the previous call, held in the static prevId, then highlights the entity for the given handle.
 * Both helpers open objects for read, swallow any exception and commit in their finally blocks.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace QuaraVel.Application.Plugin
{
    public static class HighlightUtils
    {
        /// <summary>
        /// Id of the entity highlighted last. It is ObjectId.Null before the first call, so the
        /// first unhighlight finds no entity and has no visible effect.
        /// </summary>
        static ObjectId prevId = ObjectId.Null;
        public static void HighlighSingleObject(string handle)
        {
            // Clearing the previous entity first means that passing the same handle again
            // unhighlights and then re-highlights it. If ToObjectId throws on a bad handle, the
            // old highlight is already gone and prevId still holds the old id.
            UnhighlightObj(prevId);
            ObjectId curId = Converter.ToObjectId(handle);
            HighlightObj(curId);
            prevId = curId;
        }

        static void HighlightObj(ObjectId id)
        {
            using (Transaction trans = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.
                MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                try
                {
                    if (!(trans.GetObject(id, OpenMode.ForRead) is Entity ent))
                        return;
                    ent.Highlight();
                    // UpdateScreen redraws the editor so the highlight shows right away.
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.
                        MdiActiveDocument.Editor.UpdateScreen();
                }
                catch
                {
                    // nothing to do
                }
                finally
                {
                    trans.Commit();
                }
            }
        }

        static void UnhighlightObj(ObjectId id)
        {
            using (Transaction trans = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.
                MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                try
                {
                    if (!(trans.GetObject(id, OpenMode.ForRead) is Entity ent))
                        return;
                    ent.Unhighlight();
                }
                catch
                {
                    // nothing to do
                }
                finally
                {
                    trans.Commit();
                }
            }
        }
    }
}
