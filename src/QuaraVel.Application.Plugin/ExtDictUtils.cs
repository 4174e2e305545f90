/*
 * Stores one XML document per entity in an Xrecord keyed by RECORD_NAME inside the entity's
 * extension dictionary, and reads or deletes it again. The XML is kept as its serialized string in
 * a single DxfCode.Text value, and reading parses the first value back into an XElement. Saving
 * creates the extension dictionary on demand and replaces any existing record. Deleting also
 * removes the dictionary once it is empty. The write paths lock the active document; the read path
 * does not.
 */
using System.Xml.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace QuaraVel.Application.Plugin
{
    public static class ExtDictUtils
    {
        /// <summary>
        /// Key of the Xrecord in every extension dictionary. Records saved under a different key
        /// are not found by these methods.
        /// </summary>
        private const string RECORD_NAME = "ESMT_LEP_v1.0";

        /// <summary>
        /// Returns null when the entity has no extension dictionary or no record under RECORD_NAME.
        /// The cast throws if the id is not an entity, and XElement.Parse throws when the stored
        /// text is not well-formed XML. The catch block passes AutoCAD exceptions on unchanged.
        /// </summary>
        public static XElement GetXMLfromCADEntity(this ObjectId id)
        {
            using (Transaction trans = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager
                .MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                try
                {
                    var ent = (Entity)trans.GetObject(id, OpenMode.ForRead, forceOpenOnLockedLayer: true);
                    if (ent.ExtensionDictionary.IsNull)
                    {
                        trans.Commit();
                        return null;
                    }
                    var dict = (DBDictionary)trans.GetObject(ent.ExtensionDictionary, OpenMode.ForRead, forceOpenOnLockedLayer: true);
                    if (!dict.Contains(RECORD_NAME))
                    {
                        trans.Commit();
                        return null;
                    }
                    var recordId = dict.GetAt(RECORD_NAME);
                    var record = (Xrecord)trans.GetObject(recordId, OpenMode.ForRead, forceOpenOnLockedLayer: true);
                    var data = record.Data.AsArray();

                    trans.Commit();

                    return XElement.Parse(data[0].Value.ToString());
                }
                catch (Autodesk.AutoCAD.Runtime.Exception)
                {
                    throw;
                }
            }
        }



        /// <summary>
        /// Returns true only when a record was found and removed. An entity without a live
        /// extension dictionary, or without the record, yields false and returns without
        /// committing.
        /// </summary>
        public static bool DeleteXMLFromCADEntity(ObjectId id)
        {
            bool result = false;
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (doc.LockDocument())
            {
                using (Transaction trans = doc.Database.TransactionManager.StartTransaction())
                {
                    var ent = (Entity)trans.GetObject(id, OpenMode.ForWrite, forceOpenOnLockedLayer: true);
                    if (ent.ExtensionDictionary.IsNull || ent.ExtensionDictionary.IsErased)
                    {
                        return result;
                    }
                    var dict = (DBDictionary)trans.GetObject(ent.ExtensionDictionary, OpenMode.ForWrite, forceOpenOnLockedLayer: true);

                    if (!dict.Contains(RECORD_NAME))
                    {
                        return result;
                    }

                    dict.Remove(RECORD_NAME);
                    result = true;

                    // Once its last entry is gone, the dictionary is released from the entity
                    // rather than left behind empty.
                    if (dict.Count == 0)
                    {
                        ent.ReleaseExtensionDictionary();
                    }
                    trans.Commit();
                }
            }

            return result;
        }

        /// <summary>
        /// Overload that addresses the entity by a hex handle string through Converter.ToObjectId.
        /// </summary>
        public static void SaveXMLtoCADEntity(XElement xData, string handle)
        {
            SaveXMLtoCADEntity(xData, Converter.ToObjectId(handle));
        }


        public static void SaveXMLtoCADEntity(XElement xData, ObjectId id)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (doc.LockDocument())
            {
                using (Transaction trans = doc.Database.TransactionManager.StartTransaction())
                {

                    var ent = (Entity)trans.GetObject(id, OpenMode.ForWrite, forceOpenOnLockedLayer: true);

                    // CreateExtensionDictionary requires the entity to be open for write, which is
                    // why it was opened ForWrite.
                    if (ent.ExtensionDictionary.IsNull)
                    {
                        ent.CreateExtensionDictionary();
                    }
                    var dict = (DBDictionary)trans.GetObject(ent.ExtensionDictionary, OpenMode.ForWrite, forceOpenOnLockedLayer: true);

                    // delete existing records to overwrite
                    if (dict.Contains(RECORD_NAME))
                    {
                        dict.Remove(RECORD_NAME);
                    }

                    // The whole XML string goes into a single text value; GetXMLfromCADEntity
                    // reads it back from data[0] and depends on this layout.
                    var record = new Xrecord();
                    record.Data = new ResultBuffer(new TypedValue((int)DxfCode.Text, xData.ToString()));
                    dict.SetAt(RECORD_NAME, record);
                    // The new Xrecord is registered with the transaction after SetAt so that it is
                    // committed along with the dictionary change.
                    trans.AddNewlyCreatedDBObject(record, true);
                    trans.Commit();
                }
            }
        }
    }
}
