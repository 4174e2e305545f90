/*
 * Reads and edits layers of the active AutoCAD document, each method opening its own short
 * transaction on that document's database. The two list methods walk the whole layer table and
 * collect names, either all layers or only locked ones. The getters read the current layer or one
 * entity's layer. CreateNewLayer and SetEntityLayer write, and only these two take the document
 * lock first. A missing active document is handled per method: CreateNewLayer throws, the two
 * getters return null and SetEntityLayer does nothing.
 */
namespace QuaraVel.Application.Plugin
{
    using Autodesk.AutoCAD.ApplicationServices.Core;
    using Autodesk.AutoCAD.DatabaseServices;
    using System;
    using System.Collections.Generic;

    public static class LayerUtils
    {
        public static List<string> GetAllLayers()
        {
            List<string> list = new List<string>();
            Database database = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
                // Enumerating the LayerTable yields only ObjectIds, so each record is opened
                // read-only to get its name. Names come back in table order, and the transaction
                // is disposed without a commit because nothing is changed.
                foreach (ObjectId id in (LayerTable)transaction.GetObject(database.LayerTableId, OpenMode.ForRead))
                {
                    LayerTableRecord layer = (LayerTableRecord)transaction.GetObject(id, OpenMode.ForRead);
                    list.Add(layer.Name);
                }
            }
            return list;
        }

        public static List<string> GetLockedLayersList()
        {
            List<string> list = new List<string>();
            Database database = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in (LayerTable)transaction.GetObject(database.LayerTableId, OpenMode.ForRead))
                {
                    LayerTableRecord layer = (LayerTableRecord)transaction.GetObject(id, OpenMode.ForRead);
                    // Only layers whose lock flag is set are kept, so an empty list means no layer
                    // is locked.
                    if (layer.IsLocked)
                    {
                        list.Add(layer.Name);
                    }
                }
            }
            return list;
        }

        public static void CreateNewLayer(string layerName)
        {
            Autodesk.AutoCAD.ApplicationServices.Document mdiActiveDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (mdiActiveDocument == null)
            {
                throw new Exception("MdiActiveDocument is NULL");
            }
            // The document lock is held until the transaction has committed, since this database
            // write happens from plugin code rather than inside a command.
            using (mdiActiveDocument.LockDocument())
            {
                using (Transaction transaction = mdiActiveDocument.Database.TransactionManager.StartTransaction())
                {
                    LayerTable table = transaction.GetObject(mdiActiveDocument.Database.LayerTableId, OpenMode.ForRead) as LayerTable;
                    // An existing name is left alone and no error is raised, so calling this twice
                    // with the same name creates the layer once. The table is upgraded to write
                    // only when a record is really added.
                    if (!table.Has(layerName))
                    {
                        using (LayerTableRecord record = new LayerTableRecord())
                        {
                            record.Name = layerName;
                            table.UpgradeOpen();
                            // The record joins the table before AddNewlyCreatedDBObject, so the
                            // transaction takes charge of a record that already belongs to the
                            // database.
                            table.Add(record);
                            transaction.AddNewlyCreatedDBObject(record, true);
                        }
                    }
                    // Commit runs in both branches, and with a duplicate name it commits an
                    // unchanged table.
                    transaction.Commit();
                }
            }
        }

        public static string GetCurrentLayerName()
        {
            Autodesk.AutoCAD.ApplicationServices.Document mdiActiveDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (mdiActiveDocument == null)
            {
                return null;
            }
            string name;
            using (Transaction transaction = mdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                // Clayer holds the id of the database's current layer, which is opened read-only
                // just to copy its name.
                LayerTableRecord record = transaction.GetObject(mdiActiveDocument.Database.Clayer, OpenMode.ForRead) as LayerTableRecord;
                name = record.Name;
            }
            return name;
        }

        public static string GetEntityLayerName(ObjectId id)
        {
            Autodesk.AutoCAD.ApplicationServices.Document mdiActiveDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (mdiActiveDocument == null)
            {
                return null;
            }
            using (Transaction transaction = mdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                // For an id that is not an Entity, the as cast yields null and the
                // null-conditional then returns null instead of throwing.
                return (transaction.GetObject(id, OpenMode.ForRead) as Entity)?.Layer;
            }
        }

        public static void SetEntityLayer(ObjectId id, string layerName)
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
                    // An id that is not an Entity aborts the transaction and returns, leaving the
                    // drawing unchanged.
                    Entity entity = transaction.GetObject(id, OpenMode.ForWrite) as Entity;
                    if (entity == null)
                    {
                        transaction.Abort();
                        return;
                    }
                    entity.Layer = layerName;
                    transaction.Commit();
                }
            }
        }
    }
}
