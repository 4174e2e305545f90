/*
 * Works on the active AutoCAD drawing for the plugin. It reads the XML stored on entities to
 * classify them, and it inserts, replaces and deletes block references, pulling missing block
 * definitions from the blocks DWG named in the preferences. It measures polylines and multilines
 * with optional unit conversion and rounding, and it runs jigs for drawing polylines and placing
 * structure blocks before saving the model's XML onto the resulting entity. Structure placement
 * runs InsertStructure, then InsertBlockRef, then TryToImportBlockDefinition, then
 * SaveDwgObjectToDwg. Polyline drawing runs DrawPolyJig, then SavePolyline, then
 * MakeLayerForPolyline, then SaveDwgObjectToDwg. Preferences are re-read from the repository on
 * each use; only the scheme block-name list is cached in an instance field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using QuaraVel.Core.Entities;
using QuaraVel.Resources;
using Exception = System.Exception;
using System.Xml.Linq;


namespace QuaraVel.Application.Plugin
{   
    /// <summary>
    /// Most methods act on whatever document is MDI-active at call time, so results change as the
    /// user switches drawings; GetLineTurnAngle and the point helpers are pure geometry.
    /// </summary>
    public class CADUtils
    {
        private readonly IPreferencesRepository preferencesRepository;
        private readonly CadCommandLine cadCommandLine;
        private readonly IRuntimeEnvironment runtimeEnvironment;
        /// <summary>
        /// Filled on the first GetBlockNamesForSchemes call and not refreshed by anything in this
        /// class, so later edits to the blocks file are not seen by this instance.
        /// </summary>
        private List<string> blockNamesForSchemes;
        /// <summary>
        /// Block names starting with this prefix are scheme blocks; all other names are plan blocks
        /// (see GetBlockNamesForPlans and GetBlockNamesForSchemes).
        /// </summary>
        private const string schemePrefix = "Sc_";

        public CADUtils(IPreferencesRepository preferencesRepository, CadCommandLine cadCommandLine, IRuntimeEnvironment runtimeEnvironment)
        {
            this.preferencesRepository = preferencesRepository;
            this.cadCommandLine = cadCommandLine;
            this.runtimeEnvironment = runtimeEnvironment;
        }

        /// <summary>
        /// Очистка запроса на ввод ком. строки
        /// </summary>
        public void SendEscCommand()
        {
            // With no drawing open there is nothing to cancel, so the call is a no-op.
            if (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument == null) { return; }
            // Queues the Ctrl+C character, which cancels any pending command-line prompt; it runs
            // after the current command returns, not immediately.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.Document.SendStringToExecute("\x03", false, false, false);
        }


        /// <summary>
        /// Returns (Unknown, Unknown) for entities without stored XML. Otherwise the CAD kind comes
        /// from the exact runtime type and the plugin kind from the XML root name; for example, a
        /// Polyline whose root is "PlineObject" gives (Polyline, Conductor).
        /// </summary>
        public (CadObjectType cadObjectType, SLGeneralType type) GetTypesFromCADEntity(ObjectId id)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // The XML is read before any transaction; null means the entity carries no plugin data
            // and needs no further lookup.
            XElement extElement = ExtDictUtils.GetXMLfromCADEntity(id);
            CadObjectType type = CadObjectType.Unknown;
            SLGeneralType sltype = SLGeneralType.Unknown;
            if (extElement == null)
            {
                return (type, sltype);
            }
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                // The entity is opened with openErased set, so an erased entity can still be
                // classified.
                Entity ent = tr.GetObject(id, OpenMode.ForRead, false, true) as Entity;
                // The comparisons are on the exact type, so Polyline2d, Polyline3d or other
                // derived types fall through to Unknown.
                if (ent.GetType() == typeof(BlockReference))
                {
                    type = CadObjectType.Block;
                    // A block reference is a Structure only when its root element is "Element";
                    // any other root leaves the plugin type Unknown while the CAD type is still
                    // Block.
                    if (extElement?.Name == "Element")
                    {
                        sltype = SLGeneralType.Structure;
                    }
                    return (type, sltype);
                }
                if (ent.GetType() == typeof(Polyline))
                {
                    type = CadObjectType.Polyline;
                    // Two root names map to each of Trench and Conductor, so objects tagged under
                    // either name classify the same way.
                    if (extElement?.Name == "Trench" || extElement?.Name == "TrenchObject")
                    {
                        sltype = SLGeneralType.Trench;
                    }
                    else if (extElement?.Name == "Conductor" || extElement?.Name == "PlineObject")
                    {
                        sltype = SLGeneralType.Conductor;
                    }
                    else if (extElement?.Name == "LinearObj")
                    {
                        sltype = SLGeneralType.LinearObj;
                    }
                    return (type, sltype);
                }

                if (ent.GetType() == typeof(Mline))
                {
                    type = CadObjectType.Mline;
                    if (extElement?.Name == "LinearObj")
                    {
                        sltype = SLGeneralType.LinearObj;
                    }
                    return (type, sltype);
                }
            }
            // Reached for entity types other than BlockReference, Polyline and Mline, giving
            // (Unknown, Unknown).
            return (type, sltype);
        }



        /// <summary>
        /// Вставка ссылки на блок
        /// </summary>
        public string InsertBlockRefepence(string blockName, Point3d insertionPoint, double rotation = 0)
        {
            // The layer comes from GetStructureLayerName: the current layer or the configured
            // structures layer. The rotation is applied only through a dynamic block property, not
            // to the reference itself.
            return InsertBlockRef(blockName, insertionPoint, rotation, false, GetStructureLayerName());
        }

        public string InsertBlockRefepence(string blockName, Point3d insertionPoint, double rotation, string layerName)
        {
            // Same as the overload above, but the caller picks the layer.
            return InsertBlockRef(blockName, insertionPoint, rotation, false, layerName);
        }


        /// <summary>
        /// Смена блока
        /// </summary>
        public string ReplaceBlockRefepence(string newBlockName, string handle)
        {
            // The layer is read before the old reference is erased, so the replacement lands on
            // the same layer.
            string layerName = LayerUtils.GetEntityLayerName(Converter.ToObjectId(handle));
            // Erases the old reference and reuses its position as the new insertion point.
            // Rotation 0 is passed, so a dynamic rotation value on the old block is not carried
            // over.
            var insertionPoint = DeleteBlockRefepence(handle);
            return InsertBlockRef(newBlockName, insertionPoint, 0, false, layerName);
        }

        /// <summary>
        /// With useJig false the reference goes to insertionPoint. With useJig true it starts at
        /// the origin and BlockJig positions it; if the jig ends with anything but OK, the method
        /// returns an empty string and the transaction is disposed uncommitted, so the reference
        /// and its attributes are discarded.
        /// </summary>
        private string InsertBlockRef(string blockName, Point3d insertionPoint, double rotation, bool useJig, string layerName)
        {
            // The name may come back as "defaultBlock", and a definition may already have been
            // imported in a separate, committed transaction before this one starts.
            blockName = TryToImportBlockDefinition(blockName);
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            using (DocumentLock acLckDoc = doc.LockDocument())
            {
                using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
                {
                    BlockTableRecord btr = (BlockTableRecord)
                        (((BlockTable)tr.GetObject(db.BlockTableId,
                            OpenMode.ForRead))[blockName].GetObject(OpenMode.ForRead));
                    BlockTableRecord btrSpace =
                        (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);

                    // Ensures the target layer exists before br.Layer is set on either branch.
                    LayerUtils.CreateNewLayer(layerName);

                    BlockReference br;
                    if (useJig)
                    {
                        // The jig branch starts the reference at the origin and transforms it by
                        // the UCS, so the jig works in the user's coordinate system.
                        br = new BlockReference(new Point3d(), btr.ObjectId);
                        br.TransformBy(ed.CurrentUserCoordinateSystem);
                        // The scale factor is uniform on all three axes and comes from the
                        // preferences on each insertion.
                        br.ScaleFactors = new Scale3d(preferencesRepository.GetPreferences().BlockScaleFactor);
                        br.Layer = layerName;
                    }
                    else
                    {
                        // The rotation is the angle from the WCS X axis to the UCS X axis,
                        // measured about WCS Z, so the block lines up with the UCS; for example, a
                        // UCS turned 90° gives a Rotation of π/2.
                        br = new BlockReference(insertionPoint, btr.ObjectId);
                        Vector3d baseVector = new Vector3d(1, 0, 0);  // In WCS
                        Vector3d axis = new Vector3d(0, 0, 1);
                        Vector3d otherVector = ed.CurrentUserCoordinateSystem.CoordinateSystem3d.Xaxis;
                        br.Rotation = baseVector.GetAngleTo(otherVector, axis);
                        br.ScaleFactors = new Scale3d(preferencesRepository.GetPreferences().BlockScaleFactor);
                        br.Layer = layerName;
                    }
                    // Add the new object to the block table record and the transaction
                    btrSpace.AppendEntity(br);
                    // The reference becomes database-resident here, before attribute references
                    // are appended to it and before any annotation context is added.
                    tr.AddNewlyCreatedDBObject(br, true);
                    // Annotative blocks receive the current annotation scale context so that
                    // their attributes follow the drawing's annotation scale.
                    if (btr.Annotative == AnnotativeStates.True)
                    {
                        // This serves to sync our attribute scale with the block's annotation scales.
                        ObjectContextCollection contextCollection = db.ObjectContextManager.GetContextCollection("ACDB_ANNOTATIONSCALES");
                        Autodesk.AutoCAD.Internal.ObjectContexts.AddContext(br, contextCollection.CurrentContext);
                    }

                    // Maps each new attribute reference to the definition it came from; the map is
                    // only handed to BlockJig.
                    Dictionary<ObjectId, ObjectId> attributeMap = new Dictionary<ObjectId, ObjectId>();
                    if (btr.HasAttributeDefinitions)
                    {
                        foreach (ObjectId id in btr)
                        {
                            AttributeDefinition attDef = tr.GetObject(id, OpenMode.ForRead) as AttributeDefinition;
                            if (attDef != null)
                            {
                                // Constant attributes get no reference; their text stays in the
                                // block definition.
                                if (!attDef.Constant)
                                {
                                    // Create and transform a new attribute reference
                                    AttributeReference attRef = new AttributeReference();
                                    // Positions the attribute reference using the block's
                                    // transform, then copies the definition's default text.
                                    attRef.SetAttributeFromBlock(attDef, br.BlockTransform);
                                    attRef.TextString = attDef.TextString;
                                    ObjectId attRefObjId = br.AttributeCollection.AppendAttribute(attRef);
                                    tr.AddNewlyCreatedDBObject(attRef, true);

                                    attributeMap.Add(attRefObjId, attDef.ObjectId);
                                }
                            }
                        }
                    }
                    // Only the first writable angular property named SL_ROTATION (in any letter
                    // case) receives the rotation value; blocks without one ignore the rotation
                    // argument.
                    if (br != null && br.IsDynamicBlock)
                    {
                        DynamicBlockReferencePropertyCollection pc = br.DynamicBlockReferencePropertyCollection;
                        // iterating thru the properties collection
                        foreach (DynamicBlockReferenceProperty prop in pc)
                        {
                            if (prop.PropertyName.ToUpper() == "SL_ROTATION" && !prop.ReadOnly && prop.UnitsType == DynamicBlockReferencePropertyUnitsType.Angular)
                            {
                                prop.Value = rotation;
                                break;
                            }
                        }
                    }
                    // The handle is taken once the reference is appended, before the jig and
                    // commit, and is returned only if the insertion is kept.
                    string resultHandle = br.Id.Handle.ToString();
                    if (useJig && new BlockJig(ed.CurrentUserCoordinateSystem, tr, br, attributeMap).Run() !=
                        PromptStatus.OK)
                    {
                        // Leaving the using block here disposes the transaction without
                        // committing, which undoes the append.
                        return string.Empty;
                    }

                    tr.Commit();
                    ObjectId[] persistentObjectIds = new ObjectId[0];
                    // Sets an empty implied selection, so nothing is left pre-selected after the
                    // insertion.
                    ed.SetImpliedSelection(persistentObjectIds);

                    return resultHandle;
                }
            }
        }

        /// <summary>
        /// Opens the blocks DWG into a side database on each call and reports whether its block
        /// table has the name. A missing file throws FileNotFoundException, and AutoCAD runtime
        /// errors are rethrown as plain exceptions carrying a localized message.
        /// </summary>
        private bool CheckBlockName(string name)
        {
            
            if (!File.Exists(preferencesRepository.GetPreferences().BlocksFilePath))
            {
                throw new FileNotFoundException(Res_Strings.err_blocksFileNotFound, preferencesRepository.GetPreferences().BlocksFilePath);
            }
            using (Database readWindowDb = new Database(false, true))
            {
                try
                {
                    // The file is read with shared read access and an empty password.
                    readWindowDb.ReadDwgFile(preferencesRepository.GetPreferences().BlocksFilePath, FileShare.Read, true, "");

                    using (Transaction tr = readWindowDb.TransactionManager.StartTransaction())
                    {
                        if (((BlockTable)tr.GetObject(readWindowDb.BlockTableId, OpenMode.ForRead, false)).Has(name))
                        {
                            return true;
                        }
                        return false;
                    }
                }
                catch (Autodesk.AutoCAD.Runtime.Exception e)
                {
                    throw new Exception(string.Format(Res_Strings.err_ErrorMessage, e.Message));
                }
            }
        }
        //далее поиск блока по имени в текущем документе, потом в файле-источнике, потом дефолтный. кидает сообщения.
        public string TryToImportBlockDefinition(string blockName)
        {
            if (string.IsNullOrWhiteSpace(blockName))
            {
                throw new ArgumentException("BlockName can not be null or empty string");
            }
            var blockNametoInsert = blockName;
            // Anonymous block names ("*U…") cannot be looked up by name, so they go straight to
            // the default block with a message.
            if (blockNametoInsert.StartsWith("*U"))
            {
                cadCommandLine.WriteMessage(string.Format(Res_Strings.ed_blockNotFound, blockNametoInsert));
                blockNametoInsert = "defaultBlock";
            }
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

                using (DocumentLock acLckDoc = doc.LockDocument())
                {
                    using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
                    {

                        var bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                        if (bt.Has(blockNametoInsert))
                        {
                           // Returning here disposes the transaction without committing, which is
                           // harmless because only the block table was read.
                           return blockNametoInsert;
                        }
                        else if (CheckBlockName(blockNametoInsert))
                        {
                            // Replace overwrites any duplicate records already in the drawing with
                            // the copies cloned from the blocks file.
                            BlockDefinitionsImport(db, preferencesRepository.GetPreferences().BlocksFilePath, "",
                                blockNametoInsert, DuplicateRecordCloning.Replace);
                        }
                        else if(bt.Has("defaultBlock"))
                        {
                            cadCommandLine.WriteMessage(string.Format(Res_Strings.ed_blockNotFound, blockNametoInsert));
                            blockNametoInsert = "defaultBlock";
                        }
                        else if (CheckBlockName("defaultBlock"))
                        {
                            BlockDefinitionsImport(db, preferencesRepository.GetPreferences().BlocksFilePath, "",
                             "defaultBlock", DuplicateRecordCloning.Replace);
                            // The message names the original block, because blockNametoInsert is
                            // switched to the default only afterwards.
                            cadCommandLine.WriteMessage(string.Format(Res_Strings.ed_blockNotFound, blockNametoInsert));
                            blockNametoInsert = "defaultBlock";
                        }
                    else
                        {
                            throw new Exception(string.Format(Res_Strings.err_blockNotFound, blockNametoInsert));
                        }
                        // Commits only on the branches that did not return or throw.
                        tr.Commit();
                    }
                }
            
            return blockNametoInsert;
        }

        /// <summary>
        /// Reads the source DWG into a side database, collects the block table records whose name
        /// matches blockDefinitionName exactly, and clones them into the target block table with
        /// the given duplicate-record behaviour. AutoCAD runtime errors are rethrown as plain
        /// exceptions with a localized message.
        /// </summary>
        private void BlockDefinitionsImport(Database targetDb, string sourceFileName, string password, string blockDefinitionName, DuplicateRecordCloning behaviour)
        {
            using (Database sourceDb = new Database(false, true))
            {
                try
                {
                    sourceDb.ReadDwgFile(sourceFileName, FileShare.Read, true, password);

                    ObjectIdCollection sourceIds = new ObjectIdCollection();

                    using (Transaction tr = sourceDb.TransactionManager.StartTransaction())
                    {
                        foreach (BlockTableRecord btr in ((BlockTable)tr.GetObject(sourceDb.BlockTableId, OpenMode.ForRead, false, true)).Cast<ObjectId>().Select(n => (BlockTableRecord)tr.GetObject(n, OpenMode.ForRead, false, true)).Where(n => n.Name == blockDefinitionName))
                        {
                            sourceIds.Add(btr.ObjectId);
                            btr.Dispose();
                        }
                    }
                    IdMapping mapping = new IdMapping();
                    // Cloning runs from the source database into the target's block table; the
                    // IdMapping is filled by the call but not read afterwards.
                    sourceDb.WblockCloneObjects(sourceIds, targetDb.BlockTableId, mapping, behaviour, false);
                }
                catch (Autodesk.AutoCAD.Runtime.Exception e)
                {
                    throw new Exception(string.Format(Res_Strings.err_ErrorMessage, e.Message));
                }
            }
        }

        /// <summary>
        /// Throws ArgumentNullException for a null or empty handle. The cast throws if the handle
        /// is not a block reference. Returns the position read before the erase, which
        /// ReplaceBlockRefepence reuses.
        /// </summary>
        public Point3d DeleteBlockRefepence(string handle)
        {
            if (string.IsNullOrEmpty(handle))
            {
                throw new ArgumentNullException("handle", "Handle is empty");
            }
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            using (DocumentLock acLckDoc = doc.LockDocument())
            {
                using (Transaction tr = ed.Document.Database.TransactionManager.StartTransaction())
                {
                    var br = (BlockReference)tr.GetObject(Converter.ToObjectId(handle), OpenMode.ForWrite, false, true);
                    var position = br.Position;
                    // Erase(true) marks the reference as erased inside the committed transaction.
                    br.Erase(true);
                    tr.Commit();
                    return position;
                }
            }
        }

        /// <summary>
        /// A Polyline reports its own Length, which includes arc segments. A Mline is summed as
        /// straight distances between consecutive vertices; for vertices (0,0), (3,0), (3,4) that
        /// gives 3 + 4 = 7. Any other entity type throws.
        /// </summary>
        public double GetPolylineLength(ObjectId id)
        {
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            using (Transaction tr = ed.Document.Database.TransactionManager.StartTransaction())
            {
                var entity = tr.GetObject(id, OpenMode.ForRead, false, true) as Entity;

                double length = 0;

                if (entity is Polyline polyline)
                {
                    length = polyline.Length;
                }
                else if (entity is Mline mline)
                {
                    // The loop stops at the last vertex, so no segment back to the first vertex is
                    // added.
                    for (int i = 0; i < mline.NumberOfVertices - 1; i++)
                    {
                        length += mline.VertexAt(i).DistanceTo(mline.VertexAt(i + 1));
                    }
                }
                else 
                { 
                    throw new Exception("Wrong Db.Entity type"); 
                }

                double conversionFactor;

                // With UseDWGUnits the drawing's INSUNITS value is converted to meters; otherwise
                // drawing units are taken as meters one-to-one.
                if (preferencesRepository.GetPreferences().UseDWGUnits)
                {
                    conversionFactor = UnitsConverter.GetConversionFactor(ed.Document.Database.Insunits, UnitsValue.Meters);
                }
                else
                {
                    conversionFactor = 1;
                }

                // RoundingMode 0 or more means that many decimal places, so 12.34 with mode 1
                // gives 12.3; -1 rounds up to a whole number, so 12.01 gives 13; -2 uses the
                // drawing's LUPREC; any other negative value returns the unrounded length.
                if (preferencesRepository.GetPreferences().RoundingMode >= 0)
                {
                    return Math.Round(length * conversionFactor, preferencesRepository.GetPreferences().RoundingMode);
                }

                if (preferencesRepository.GetPreferences().RoundingMode == -1)
                {
                    return Math.Ceiling(length * conversionFactor);
                }

                if (preferencesRepository.GetPreferences().RoundingMode == -2)
                {
                    // LUPREC is read from the system variables on each call and converted to an
                    // int to serve as the decimal count for Math.Round.
                    int lupprec = Convert.ToInt32(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("LUPREC"));
                    return Math.Round(length * conversionFactor, lupprec);
                }

                return length * conversionFactor;
            }
        }

        /// <summary>
        /// Uses the same UseDWGUnits rule as GetPolylineLength, but does no rounding.
        /// </summary>
        public double ConvertUnitsToMeters(double distance)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            double conversionFactor;

            if (preferencesRepository.GetPreferences().UseDWGUnits)
            {
                conversionFactor = UnitsConverter.GetConversionFactor(doc.Database.Insunits, UnitsValue.Meters);
            }
            else
            {
                conversionFactor = 1;
            }

            return distance * conversionFactor;
        }

        public double ConvertMetersToUnits(double distance)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            double conversionFactor;

            if (preferencesRepository.GetPreferences().UseDWGUnits)
            {
                // The factor goes from meters to INSUNITS, the reverse of ConvertUnitsToMeters, so
                // converting a value one way and then back gives the original distance.
                conversionFactor = UnitsConverter.GetConversionFactor(UnitsValue.Meters, doc.Database.Insunits);
            }
            else
            {
                conversionFactor = 1;
            }

            return distance * conversionFactor;
        }

        public int GetLUPREC()
        {
            // Reads the LUPREC system variable, which GetPolylineLength also uses for RoundingMode
            // -2.
            return Convert.ToInt32(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("LUPREC"));
        }
        public Point3d GetClosestPointOnLine(Point3d pickedPoint, string handle)
        {
            // Converts the handle to an ObjectId and defers to GetClosestPointOnPoly.
            return GetClosestPointOnPoly(pickedPoint, Converter.ToObjectId(handle));
        }

        /// <summary>
        /// Finds the closest point on the entity itself, without extending it. For entity types
        /// other than Polyline and Mline it returns the origin, which callers cannot tell apart
        /// from a real hit at the origin.
        /// </summary>
        public Point3d GetClosestPointOnPoly(Point3d pickedPoint, ObjectId id)
        {
            Point3d point;
            using (Transaction tr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                DBObject obj = tr.GetObject(id, OpenMode.ForRead, false, true);

                if (obj is Polyline polyline)
                {
                    point = polyline.GetClosestPointTo(pickedPoint, false);
                }
                else if (obj is Mline mline)
                {
                    point = mline.GetClosestPointTo(pickedPoint, false, false);
                }
                else
                {
                    point = new Point3d(0, 0, 0);
                }
            }
            return point;
        }

        /// <summary>
        /// Returns allObjects whose Layer is not locked
        /// </summary>
        public List<ObjectId> FilterLockedObjects(List<ObjectId> allObjects)
        {
            // A null list throws. An empty list returns an empty list with no message.
            if (allObjects == null)
            {
                throw new ArgumentNullException(nameof(allObjects));
            }
            // The entity layer names are compared against this list of locked layer names, and the
            // input order is kept in the result.
            var lockedLayersList = LayerUtils.GetLockedLayersList();
            List<ObjectId> unlockedObjects = new List<ObjectId>();
            bool someoneIsLocked = false;

                using (Transaction tr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId id in allObjects)
                    {
                        var entity = tr.GetObject(id, OpenMode.ForRead, false, true) as Entity;
                        if (!lockedLayersList.Contains(entity.Layer)) 
                        { 
                            unlockedObjects.Add(entity.Id);
                        } 
                        else
                        {
                            someoneIsLocked = true;
                        }
                    }
                }
            // At most one message is written, however many objects were skipped.
            if (someoneIsLocked)
            {
                cadCommandLine.WriteMessage(Res_Strings.ed_SomethingIsLocked);
            }
            return unlockedObjects;
        }

        public List<string> GetBlockNamesForPlans()
        {
            // Recomputed on every call, which reads the blocks file each time; unlike the scheme
            // list, this one is not cached.
            return GetAllBlockNames().Where(n => n.StartsWith(schemePrefix) == false).ToList();
        }

        public List<string> GetBlockNamesForSchemes()
        {
            if (blockNamesForSchemes == null)
            {
                // Cached on the first call.
                blockNamesForSchemes = GetAllBlockNames().Where(n => n.StartsWith(schemePrefix) == true).ToList();
            }

            return blockNamesForSchemes;
        }

        /// <summary>
        /// Lists block names from the blocks file, sorted by name, skipping anonymous blocks and
        /// layout records (model and paper space). Unlike CheckBlockName, it does not check that
        /// the file exists and does not wrap read errors.
        /// </summary>
        private List<string> GetAllBlockNames()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            List<string> blockNames = new List<string>();

                using (Database windowDb = new Database(false, true))
                {
                    windowDb.ReadDwgFile(preferencesRepository.GetPreferences().BlocksFilePath, FileShare.Read, true,
                        "");
                    using (Transaction tr =
                        windowDb.TransactionManager.StartTransaction())
                    {
                        foreach (var btr in ((BlockTable)tr.GetObject(windowDb.BlockTableId, OpenMode.ForRead, false)).Cast<ObjectId>().Select(n => (BlockTableRecord)tr.GetObject(n, OpenMode.ForRead, false)).Where(n => !n.IsAnonymous && !n.IsLayout).OrderBy(n => n.Name))
                        {
                            blockNames.Add(btr.Name);
                            btr.Dispose();
                        }
                    }
                }
            return blockNames;
        }

        public void SaveDwgObjectToDwg(ISavableToCAD obj)
        {
            try
            {
                // The XML is written to the entity found by the object's handle, so the handle
                // must already point at an entity in the drawing.
                ExtDictUtils.SaveXMLtoCADEntity(obj.ToXElement(), obj.Handle);

                // Structures also get their name and number written into block attributes, and an
                // underline parameter scaled by the preferred block scale factor.
                if (obj is StructureCadModel structure)
                {
                    BlockAttrUtils.SetAttributes(structure.Handle, structure.Name, structure.Number);

                    BlockAttrUtils.SetUnderlineParemeter(
                    Converter.ToObjectId(obj.Handle),
                    preferencesRepository.GetPreferences().BlockScaleFactor);
                }

            }
            catch (NullReferenceException e)
            { if (e.Message != "MdiActiveDocument is NULL") throw; }
        }

        /// <summary>
        /// Path of a document, opened in AutoCAD
        /// </summary>
        public string GetActiveDrawingPath()
        {
            // Returns the active document's Name.
            return Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Name;
        }

        /// <summary>
        /// Returns the turn from l1's direction to l2's direction in degrees, with a magnitude from
        /// 0 to 180. The sign comes from the 2D cross product: positive means counterclockwise. For
        /// (0,0)→(1,0) then (0,0)→(0,1), the cross product is 1, giving +90; swapping the lines
        /// gives -90.
        /// </summary>
        public double GetLineTurnAngle(LineSegment2d l1, LineSegment2d l2)
        {
            Vector2d v1 = l1.EndPoint - l1.StartPoint;
            Vector2d v2 = l2.EndPoint - l2.StartPoint;

            double angle = Converter.RadianToDegree(v1.GetAngleTo(v2));

            // When the lines are collinear the cross product is 0, so the result is 0 or -180
            // depending on whether they point the same way or opposite ways.
            if (v1.X * v2.Y - v1.Y * v2.X > 0)
            {
                return angle;
            }
            else
            {
                return -angle;
            }
        }

        /// <summary>
        /// Loops ed.Drag until the user finishes or cancels. A picked point calls AddDummyVertex.
        /// Keywords undo the last vertex, finish and save, or switch to tagging an existing
        /// polyline. An empty keyword, or Enter (None), saves; any other status leaves without
        /// saving. A null object only writes a message.
        /// </summary>
        public void DrawPolyJig(ISavableToCAD obj)
        {
            if (obj == null)
            {
                cadCommandLine.WriteMessage("NullReferenceException");
                return;
            }
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            BulgePolyJig jigger = new BulgePolyJig(ed.CurrentUserCoordinateSystem);

            while (true)
            {
                PromptResult pr = ed.Drag(jigger);
                if (pr.Status == PromptStatus.Keyword)
                {
                    if (jigger.IsUndoing)
                    {
                        jigger.RemoveLastVertex();
                        continue;
                    }
                    else if (jigger.IsFinishing)
                    {
                        SavePolyline(obj, jigger);
                        break;
                    }
                    else if (jigger.IsSwitchedToSelectMode)
                    {
                        // In select mode the picked polyline receives the model's XML in place of
                        // a newly drawn one, and the loop ends whether or not a pick was made.
                        PromptEntityOptions pEntOpts = new PromptEntityOptions(Environment.NewLine + Res_Strings.ed_SelectFlatPolyline);
                        pEntOpts.SetRejectMessage(Environment.NewLine + Res_Strings.ed_InvalidObjectType);
                        // The exact-match flag restricts picks to lightweight Polyline entities.
                        pEntOpts.AddAllowedClass(typeof(Polyline), true);
                        PromptEntityResult pEntRes = ed.GetEntity(pEntOpts);
                        if (pEntRes.Status == PromptStatus.OK)
                        {
                            obj.Handle = pEntRes.ObjectId.Handle.ToString();
                            SaveDwgObjectToDwg(obj);
                        }
                        break;
                    }
                    else if (pr.StringResult == string.Empty)
                    {
                        SavePolyline(obj, jigger);
                        break;
                    }
                }
                else if (pr.Status == PromptStatus.OK)
                {
                    jigger.AddDummyVertex();
                }
                else if (pr.Status == PromptStatus.None)
                {
                    SavePolyline(obj, jigger);
                    break;
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Drops the last vertex, then appends the polyline only if at least two vertices remain; a
        /// null polyline makes the comparison false, so nothing is saved. The layer is chosen from
        /// the model type before Append returns the new handle.
        /// </summary>
        private void SavePolyline(ISavableToCAD obj, BulgePolyJig jig)
        {
            jig.RemoveLastVertex();

            if (jig.Polyline?.NumberOfVertices > 1)
            {
                jig.Polyline.Layer = MakeLayerForPolyline(obj.GetType());
                obj.Handle = jig.Append();
                SaveDwgObjectToDwg(obj);
            }
        }

        public void InsertStructure(StructureCadModel structure)
        {
            // Keeps only the part before the first underscore, trimmed, so "P12_old" becomes "P12"
            // and a name without underscores is only trimmed.
            structure.Name = structure.Name.Split('_').First().Trim();

            // Inserted with the jig; an empty handle means the jig was cancelled and nothing was
            // added.
            string handle = InsertBlockRef(structure.BlockName, new Point3d(), 0, true, GetStructureLayerName());

            if (!string.IsNullOrEmpty(handle))
            {
                structure.Handle = handle;
                SaveDwgObjectToDwg(structure);
            }
            // Sent whether or not the insertion succeeded, to clear any prompt left on the command
            // line.
            SendEscCommand();
        }

        /// <summary>
        /// Returns a layer name only. When a configured layer is used, InsertBlockRef creates it
        /// before assigning it.
        /// </summary>
        private string GetStructureLayerName()
        {
            Preferences preferences = preferencesRepository.GetPreferences();
            if (preferences.StructuresLayerIsDefault)
            {
                return LayerUtils.GetCurrentLayerName();
            }
            return preferences.StructuresLayer;
        }

        /// <summary>
        /// The configured annotations layer is created before its name is returned; the default
        /// option uses the current layer as it is.
        /// </summary>
        public string MakeLayerForAnnotations()
        {
            Preferences preferences = preferencesRepository.GetPreferences();
            if (preferences.AnnotationsLayerIsDefault)
            {
                return LayerUtils.GetCurrentLayerName();
            }
            LayerUtils.CreateNewLayer(preferences.AnnotationsLayer);
            return preferences.AnnotationsLayer;
        }

        /// <summary>
        /// Matches the exact type: conductor and trench models get their configured layers, created
        /// if needed, or the current layer when set to default. Any other type gets the current
        /// layer.
        /// </summary>
        public string MakeLayerForPolyline(Type type)
        {
            Preferences preferences = preferencesRepository.GetPreferences();

            if (type == typeof(ConductorCadModel))
            {
                if (preferences.ConductorsLayerIsDefault)
                {
                    return LayerUtils.GetCurrentLayerName();
                }
                LayerUtils.CreateNewLayer(preferences.ConductorsLayer);
                return preferences.ConductorsLayer;
            }

            if (type == typeof(TrenchCadModel))
            {
                if (preferences.TrenchesLayerIsDefault)
                {
                    return LayerUtils.GetCurrentLayerName();
                }
                LayerUtils.CreateNewLayer(preferences.TrenchesLayer);
                return preferences.TrenchesLayer;
            }

            return LayerUtils.GetCurrentLayerName();
        }

        public Point3d GetDimLinePoint(Point3d point1, Point3d point2, double dimLineDistance)
        {
            // The midpoint serves only to set the direction; the offset itself is applied at
            // point1.
            Point3d p = GetMiddlePoint(point1, point2);
            return GetOrtogonalPoint(point1, p, dimLineDistance);
        }

        public Point3d GetMiddlePoint(Point3d point1, Point3d point2)
        {
            return new Point3d((point1.X + point2.X) / 2, (point1.Y + point2.Y) / 2, (point1.Z + point2.Z) / 2);
        }

        /// <summary>
        /// Offsets point1 by distance along the left normal of the point1→point2 direction, meaning
        /// that direction turned 90° counterclockwise, and sets Z to 0. For point1 (0,0), point2
        /// (5,0) and distance 2, the unit direction is (1,0) and the result is (0,2). If the points
        /// coincide, L is 0 and the coordinates come out as NaN.
        /// </summary>
        private Point3d GetOrtogonalPoint(Point3d point1, Point3d point2, double distance)
        {
            double dX = point2.X - point1.X;
            double dY = point2.Y - point1.Y;
            double L = Math.Sqrt(dX * dX + dY * dY);

            double nX1 = (point2.X - point1.X) / L;
            double nY1 = -(point2.Y - point1.Y) / L;

            double nX = nX1;
            double nY = nY1;

            double dnX = nY * distance;
            double dnY = nX * distance;

            return new Point3d(point1.X + dnX, point1.Y + dnY, 0);
        }
        
        public void OpenDwgFile(string fileName)
        {
            DocumentCollection dm;
            Autodesk.AutoCAD.ApplicationServices.Document curDoc;

            dm = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            // Opens the file and then makes it the active document, so later calls on
            // MdiActiveDocument act on it.
            curDoc = dm.Open(fileName);

            dm.MdiActiveDocument = curDoc;
        }

        /// <summary>
        /// Loads a standard linetype from acad.lin into the active drawing unless it is there
        /// already; returns its name, or an empty string when it cannot be loaded.
        /// </summary>
        public string ImportStandardLineType(LineType lineType)
        {
            string name = lineType.ToString();
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            try
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // The read-only check runs in a transaction that is disposed uncommitted
                    // before the linetype is loaded.
                    if (((LinetypeTable)tr.GetObject(db.LinetypeTableId, OpenMode.ForRead)).Has(name)) return name;
                }
                // An AutoCAD runtime error while loading, such as the name missing from acad.lin,
                // is caught below and gives an empty string.
                db.LoadLineTypeFile(name, "acad.lin");
                return name;
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The member names are used as the linetype names, via ToString in ImportStandardLineType.
        /// </summary>
        public enum LineType
        {
            Default,
            DASHED,
        }
    }
}
