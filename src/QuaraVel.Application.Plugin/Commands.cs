/*
 * Holds AutoCAD commands and helpers for coordinate export, property matching and multileaders,
 * working through helper fields on the class such as cadUtils, factoryCAD, dialogService,
 * cadCommandLine and preferencesRepository. Coordinate rows arrive as five-string tuples and go
 * either to a text/CSV file or to a table drawn by CoordinatesReport. ESMT_COPYXDATA fixes one
 * classified template entity, opens an options dialog, lets the user select targets through
 * SelectObjects, saves each target's data model with SaveDwgObjectToDwg and then applies the
 * chosen display properties. ESMT_MYMLEADER builds label text according to the picked object's
 * type and hands it, with an anchor point, to DrawMLeader.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Microsoft.Win32;
using QuaraVel.Application.Services;
using QuaraVel.Application.UserInterface;
using QuaraVel.Core.Entities;
using QuaraVel.Infrastructure.FileIO;
using QuaraVel.Resources;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;

namespace QuaraVel.Application.Plugin
{
    public partial class Commands
    {
        /// <summary>
        /// Asks for a target path, refuses an existing file that cannot be written, writes the
        /// already formatted text and opens the result in the default application.
        /// </summary>
        private void ExportCoordinatesToFile(string csvText)
        {
            var dialog = new SaveFileDialog() { Filter = "Text (*.txt)|*.txt|Excel (*.csv)|*.csv", FileName = "Coordinates"};
            // ShowDialog returns a nullable bool, so both Cancel (false) and a closed dialog
            // (null) end here without writing anything.
            if (dialog.ShowDialog() != true) return;
            string fileName = dialog.FileName;

            // Only an existing file is checked for write access; a new path goes straight to
            // writing.
            if (File.Exists(fileName) && !IOHelper.CanWrite(fileName))
            {
                MessageBox.Show(Res_Strings.fileAccessDenied, Res_Strings.Export, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The extension is compared exactly, so only a lower-case ".csv" is written in code
            // page 1251; every other name, including ".txt", uses the default File.WriteAllText
            // encoding (UTF-8).
            if (Path.GetExtension(fileName) == ".csv")
                File.WriteAllText(fileName, csvText, Encoding.GetEncoding(1251));
            else
                File.WriteAllText(fileName, csvText);

            IOHelper.OpenFileInDefaultApp(fileName);
        }
        /// <summary>
        /// Builds semicolon-separated lines under a header row, with the fifth tuple item included
        /// only when printZ is true. For example, ("1","P1","5000.00","3000.00","12.50") with
        /// printZ false becomes "1;P1;5000.00;3000.00". An empty list yields the header line alone.
        /// </summary>
        private string DataToString(List<Tuple<string, string, string, string, string>> data, bool printZ)
        {
            var stringBuilder = new StringBuilder();

            if (printZ)
            {
                stringBuilder.AppendLine("Number;Name;X_North;Y_East;Z");
                foreach (var line in data)
                {
                    stringBuilder.AppendLine($"{line.Item1};{line.Item2};{line.Item3};{line.Item4};{line.Item5}");
                }
            }
            else
            {
                stringBuilder.AppendLine("Number;Name;X_North;Y_East");
                foreach (var line in data)
                {
                    stringBuilder.AppendLine($"{line.Item1};{line.Item2};{line.Item3};{line.Item4}");
                }
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Turns the coordinate tuples into a DataTable with four or five string columns and passes
        /// it to CoordinatesReport for drawing. DataRowCollection.Add fills columns by position, so
        /// the column order here must match the order of the values in each Rows.Add call.
        /// </summary>
        private void ExportCoordinatesToCad(List<Tuple<string, string, string, string, string>> data, bool printZ)
        {
            // The array has five slots only when Z is printed; slot 4 is filled in the printZ
            // branch below, so both checks must stay in step.
            var columns = new DataColumn[printZ ? 5 : 4];
            columns[0] = new DataColumn("number", Type.GetType("System.String"));
            columns[1] = new DataColumn("name", Type.GetType("System.String"));
            columns[2] = new DataColumn("x", Type.GetType("System.String"));
            columns[3] = new DataColumn("y", Type.GetType("System.String"));
            columns[0].Caption = Res_Strings.Number;
            columns[1].Caption = Res_Strings.lop_poleType;
            columns[2].Caption = Res_Strings.coordinate_X;
            columns[3].Caption = Res_Strings.coordinate_Y;
            if (printZ)
            {
                columns[4] = new DataColumn("z", Type.GetType("System.String"));
                columns[4].Caption = "Z";
            }

            // The table is disposed when the method returns, after Draw has finished with it.
            using var table = new DataTable(Res_Strings.coordinates);
            foreach (var column in columns)
            {
                table.Columns.Add(column);
            }

            // Passing the fifth value only when the Z column exists matters, because Rows.Add
            // throws when given more values than the table has columns.
            if (printZ)
            {
                foreach (var item in data)
                {
                    table.Rows.Add(item.Item1, item.Item2, item.Item3, item.Item4, item.Item5);
                }
            }
            else
            {
                foreach (var item in data)
                {
                    table.Rows.Add(item.Item1, item.Item2, item.Item3, item.Item4);
                }
            }

            var drawer = new CoordinatesReport();
            drawer.Draw(table);
        }

        /// <summary>
        /// UsePickSet lets the command read objects the user selected before starting it, which
        /// SelectImplied below depends on.
        /// </summary>
        [CommandMethod("ESMT_COPYXDATA", CommandFlags.UsePickSet)]
        public void MatchPropertiesCommand()
        {
            WrapMethod(MatchProperties);
        }

        /// <summary>
        /// Fixes a template entity, then dispatches by its general type. A pre-selection is used
        /// only when it holds exactly one classified object; otherwise the user is prompted until a
        /// classified entity is picked or the prompt is cancelled.
        /// </summary>
        private void MatchProperties()
        {
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            bool isObtained  = false;
            (CadObjectType cadObjectType, SLGeneralType type)? templateInfo = null;
            ObjectId templateId = default;
            
            PromptSelectionResult initialResult = ed.SelectImplied();
            if (initialResult.Status == PromptStatus.OK)
            {
                // A pre-selection of two or more objects is ignored and the command falls through
                // to the prompt loop.
                if (initialResult.Value.Count == 1)
                {
                    templateInfo = cadUtils.GetTypesFromCADEntity(initialResult.Value.GetObjectIds()[0]);
                    templateId = initialResult.Value.GetObjectIds()[0];
                    // A null result or the Unknown type counts as an object without data; the
                    // message is shown and isObtained stays false.
                    if (templateInfo.HasValue && templateInfo.Value.type != SLGeneralType.Unknown) isObtained = true;
                    else cadCommandLine.WriteMessage(Res_Strings.ed_noXData);
                }
            }

            // SetRejectMessage is called before AddAllowedClass because AutoCAD rejects allowed
            // classes added without a reject message. The true argument asks for exact class
            // matches.
            PromptEntityOptions options = new PromptEntityOptions(Environment.NewLine + Res_Strings.ed_selectTemplate);
            options.SetRejectMessage(Environment.NewLine + Res_Strings.ed_InvalidObjectType);
            options.AddAllowedClass(typeof(Polyline), true);
            options.AddAllowedClass(typeof(BlockReference), true);
            options.AddAllowedClass(typeof(Mline), true);
            options.AllowObjectOnLockedLayer = false;

            // Any non-OK status, such as Esc, ends the whole command, so the loop exits only with
            // a classified template or a cancel.
            while (!isObtained)
            {
                PromptEntityResult rst = ed.GetEntity(options);
                if (rst.Status != PromptStatus.OK)
                {
                    cadCommandLine.WriteMessage(Res_Strings.ed_userCancel);
                    return;
                }
                templateInfo = cadUtils.GetTypesFromCADEntity(rst.ObjectId);
                templateId = rst.ObjectId;
                if (templateInfo.HasValue && templateInfo.Value.type != SLGeneralType.Unknown) isObtained = true;
                else cadCommandLine.WriteMessage(Res_Strings.ed_noXData);
            }
            // Empties the pre-selection once the template is fixed, before any target prompt runs.
            ed.SetImpliedSelection(new ObjectId[0]);

            // templateInfo always has a value here because the loop above exits normally only
            // after HasValue was checked; types not listed do nothing.
            switch (templateInfo.Value.type)
            {
                case SLGeneralType.Structure:
                    CopyStructure(templateId);
                    break;
                case SLGeneralType.Conductor:
                    CopyConductor(templateId);
                    break;
                case SLGeneralType.Trench:
                    CopyTrench(templateId);
                    break;
                case SLGeneralType.MultiVertices:
                    CopyLinearObj(templateId, templateInfo.Value.cadObjectType);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Reads the template's structure model and layer, asks which fields to copy, then rewrites
        /// each selected block. A block that already carries structure data keeps its unchecked
        /// fields; any other block starts from an empty model bound to its handle.
        /// </summary>
        private void CopyStructure(ObjectId templateId)
        {
            var templateLayerName = LayerUtils.GetEntityLayerName(templateId);
            var templateModel = factoryCAD.CreateStructureCadModel(templateId);
            var matchVM = new MatchPropsVM(templateModel, templateLayerName);
            if (dialogService.ShowDialog(matchVM) != true)
            {
                cadCommandLine.WriteMessage(Res_Strings.ed_userCancel);
                return;
            }

            var selectedObjects = SelectObjects(CadObjectType.Block);
            foreach (var obj in selectedObjects)
            {
                StructureCadModel target;
                if (cadUtils.GetTypesFromCADEntity(obj).type == SLGeneralType.Structure)
                    target = factoryCAD.CreateStructureCadModel(obj);
                else
                    target = new StructureCadModel() { Handle = obj.Handle.ToString(), Name = string.Empty, Number = string.Empty };

                if (matchVM.CopyObjectType) target.ObjectType = templateModel.ObjectType;
                if (matchVM.CopyName) target.Name = templateModel.Name;
                if (matchVM.CopyHeadingUserValue) target.HeadingUserValue = templateModel.HeadingUserValue;
                if (matchVM.CopySchemeSymbol) target.SchemeSymbol = templateModel.SchemeSymbol;
                // Each user value is copied together with its override flag, so the saved value
                // and the flag that selects it always come from the same source.
                if (matchVM.CopyProjectUserValue)
                {
                    target.ProjectUserValue = templateModel.ProjectUserValue;
                    target.OverrideProject = templateModel.OverrideProject;
                }
                if (matchVM.CopyDescriptionUserValue)
                {
                    target.DescriptionUserValue = templateModel.DescriptionUserValue;
                    target.OverrideDescription = templateModel.OverrideDescription;
                }
                if (matchVM.CopyDrawingUserValue)
                {
                    target.DrawingUserValue = templateModel.DrawingUserValue;
                    target.OverrideDrawing = templateModel.OverrideDrawing;
                }

                if (matchVM.CopyBOM)
                {
                    target.Parts = templateModel.Parts;
                }

                if (matchVM.CopyWorks)
                {
                    target.Works = templateModel.Works;
                }

                // Swapping the block deletes the target's reference and inserts the template's
                // block at the point it occupied, with a new handle. The layer is read before the
                // deletion, and CopyLayer takes effect only inside this branch. A missing template
                // rotation becomes 0.
                if (matchVM.CopyBlock)
                {
                    var layer = matchVM.CopyLayer ? templateLayerName : LayerUtils.GetEntityLayerName(obj);
                    var rotation = templateModel.BlockRotation ?? 0;
                    var point = cadUtils.DeleteBlockRefepence(target.Handle);
                    target.Handle = cadUtils.InsertBlockRefepence(templateModel.BlockName, point, rotation, layer);
                }

                // Saving after the swap writes the data onto the new block's handle that was
                // stored in target.Handle.
                cadUtils.SaveDwgObjectToDwg(target);
                cadCommandLine.WriteMessage(string.Format(Res_Strings.ed_CopyOK, target.Handle));
            }
        }
        /// <summary>
        /// Copies a conductor template onto selected polylines by building the template's model for
        /// each target, retargeting it to the target's handle and saving it, then applying the
        /// chosen layer, colour, lineweight and linetype.
        /// </summary>
        private void CopyConductor(ObjectId templateId)
        {
            var templateLayerName = LayerUtils.GetEntityLayerName(templateId);
            var templateColor = ColorUtils.GetEntityColor(templateId);
            var templateLineWeight = PolylineUtils.GetLineWeight(templateId);
            var templateLineType = PolylineUtils.GetLineType(templateId);
            // The dialog receives display texts only: layer name, colour name, lineweight text and
            // linetype name.
            var matchVM = new MatchPropsPolyVM(templateLayerName, templateColor.ColorNameForDisplay, templateLineWeight.ToString(), templateLineType.name);
            if (dialogService.ShowDialog(matchVM) != true)
            {
                cadCommandLine.WriteMessage(Res_Strings.ed_userCancel);
                return;
            }

            var selectedObjects = SelectObjects(CadObjectType.Polyline);
            foreach (var obj in selectedObjects)
            {
                var type = cadUtils.GetTypesFromCADEntity(obj).type;

                // The template model is rebuilt on every pass because the previous pass changed
                // its Handle, Number and heading.
                var templateCadModel = factoryCAD.CreateConductorCadModel(templateId);
                templateCadModel.Handle = obj.Handle.ToString();
                // Number and heading are blanked first, so a non-conductor target never receives
                // the template's values when those options are off. The conductor branch below then
                // puts back the target's own values if it already is a conductor.
                if (!matchVM.CopyNumber) templateCadModel.Number = string.Empty;
                if (!matchVM.CopyHeadingUserValue) templateCadModel.HeadingUserValue = string.Empty;

                if (type == SLGeneralType.Conductor)
                {
                    var savedCadModel = factoryCAD.CreateConductorCadModel(obj);
                    if (!matchVM.CopyNumber) templateCadModel.Number = savedCadModel.Number;
                    if (!matchVM.CopyHeadingUserValue) templateCadModel.HeadingUserValue = savedCadModel.HeadingUserValue;
                    // Start and End always come from an existing conductor target; for a polyline
                    // without conductor data, the template's Start and End stay in the saved
                    // model.
                    templateCadModel.Start = savedCadModel.Start;
                    templateCadModel.End = savedCadModel.End;
                }
                // Data is saved before the entity's display properties change; each property
                // setter acts on the target's ObjectId, not on the model.
                cadUtils.SaveDwgObjectToDwg(templateCadModel);
                if (matchVM.CopyLayer) LayerUtils.SetEntityLayer(obj, templateLayerName);
                if (matchVM.CopyColor) ColorUtils.SetEntityColor(obj, templateColor);
                if (matchVM.CopyLineWeight) PolylineUtils.SetLineWeight(obj, templateLineWeight);
                if (matchVM.CopyLineType) PolylineUtils.SetLineType(obj, templateLineType.name, templateLineType.scale);
                cadCommandLine.WriteMessage(string.Format(Res_Strings.ed_CopyOK, templateCadModel.Handle));
            }
        }
        /// <summary>
        /// Copies a trench template onto selected polylines in the same way as for conductors, but
        /// with no Start or End to preserve.
        /// </summary>
        private void CopyTrench(ObjectId templateId)
        {
            var templateLayerName = LayerUtils.GetEntityLayerName(templateId);
            var templateColor = ColorUtils.GetEntityColor(templateId);
            var templateLineWeight = PolylineUtils.GetLineWeight(templateId);
            var templateLineType = PolylineUtils.GetLineType(templateId);
            var matchVM = new MatchPropsPolyVM(templateLayerName, templateColor.ColorNameForDisplay, templateLineWeight.ToString(), templateLineType.name);
            if (dialogService.ShowDialog(matchVM) != true)
            {
                cadCommandLine.WriteMessage(Res_Strings.ed_userCancel);
                return;
            }

            var selectedObjects = SelectObjects(CadObjectType.Polyline);
            foreach (var obj in selectedObjects)
            {
                var type = cadUtils.GetTypesFromCADEntity(obj).type;

                var templateCadModel = factoryCAD.CreateTrenchCadModel(templateId);
                templateCadModel.Handle = obj.Handle.ToString();
                // The same blank-then-restore rule as for conductors applies; every field other
                // than Number and heading is taken from the template.
                if (!matchVM.CopyNumber) templateCadModel.Number = string.Empty;
                if (!matchVM.CopyHeadingUserValue) templateCadModel.HeadingUserValue = string.Empty;

                if (type == SLGeneralType.Trench)
                {
                    var savedCadModel = factoryCAD.CreateTrenchCadModel(obj);
                    if (!matchVM.CopyNumber) templateCadModel.Number = savedCadModel.Number;
                    if (!matchVM.CopyHeadingUserValue) templateCadModel.HeadingUserValue = savedCadModel.HeadingUserValue;
                }
                cadUtils.SaveDwgObjectToDwg(templateCadModel);
                if (matchVM.CopyLayer) LayerUtils.SetEntityLayer(obj, templateLayerName);
                if (matchVM.CopyColor) ColorUtils.SetEntityColor(obj, templateColor);
                if (matchVM.CopyLineWeight) PolylineUtils.SetLineWeight(obj, templateLineWeight);
                if (matchVM.CopyLineType) PolylineUtils.SetLineType(obj, templateLineType.name, templateLineType.scale);
                cadCommandLine.WriteMessage(string.Format(Res_Strings.ed_CopyOK, templateCadModel.Handle));
            }
        }

        /// <summary>
        /// Copies a linear-object template, which may be a polyline or a multiline, onto selected
        /// polylines and multilines. A multiline style is read only from a multiline template and a
        /// linetype only from a polyline template; a missing one is shown in the dialog as an empty
        /// string.
        /// </summary>
        private void CopyLinearObj(ObjectId templateId, CadObjectType templateCadObjectType)
        {
            // This single model instance is the source of copied data for every target and is
            // never modified.
            var setObject = factoryCAD.CreateLinearObjCadModel(templateId);

            var templateLayerName = LayerUtils.GetEntityLayerName(templateId);
            var templateLineWeight = PolylineUtils.GetLineWeight(templateId);
            var templateColor = ColorUtils.GetEntityColor(templateId);

            (ObjectId id, string name)? templateLineStyle = null;
            if (templateCadObjectType == CadObjectType.Mline)
                templateLineStyle = PolylineUtils.GetMLineStyle(templateId);

            (string name, double scale)? templateLineType = null;
            if (templateCadObjectType == CadObjectType.Polyline)
                templateLineType = PolylineUtils.GetLineType(templateId);

            var matchVM = new MatchPropsLinearObjectVM(setObject, templateLayerName,
                templateLineWeight.ToString(), templateLineStyle?.name ?? string.Empty, templateColor?.ColorNameForDisplay ?? string.Empty, templateLineType?.name ?? string.Empty);
            if (dialogService.ShowDialog(matchVM) != true)
            {
                cadCommandLine.WriteMessage(Res_Strings.ed_userCancel);
                return;
            }

            var selectedObjects = SelectObjects(CadObjectType.Polyline, CadObjectType.Mline);
            foreach (var obj in selectedObjects)
            {
                var selectedType = cadUtils.GetTypesFromCADEntity(obj);
                LinearObjCadModel target;
                // A target without linear-object data starts from an empty model, so unchecked
                // Name and Number are saved blank.
                if (selectedType.type == SLGeneralType.MultiVertices)
                    target = factoryCAD.CreateLinearObjCadModel(obj);
                else
                    target = new LinearObjCadModel() { Handle = obj.Handle.ToString(), Name = string.Empty, Number = string.Empty };

                if (matchVM.CopyObjectType) target.ObjectType = setObject.ObjectType;
                if (matchVM.CopyName) target.Name = setObject.Name;
                if (matchVM.CopyHeadingUserValue) target.HeadingUserValue = setObject.HeadingUserValue;
                if (matchVM.CopyBOM) target.Parts = setObject.Parts;
                if (matchVM.CopyBOW) target.Works = setObject.Works;
                // The data is saved before the layer, lineweight and colour are changed on the
                // entity.
                cadUtils.SaveDwgObjectToDwg(target);

                if (matchVM.CopyLayer)
                    LayerUtils.SetEntityLayer(obj, templateLayerName);
                if (matchVM.CopyLineWeight)
                    PolylineUtils.SetLineWeight(obj, templateLineWeight);
                if (matchVM.CopyColor)
                    ColorUtils.SetEntityColor(obj, templateColor);
                // A style or linetype is copied only when template and target are the same kind;
                // for example, a multiline template with a polyline target skips both, because
                // templateLineType is null.
                if (matchVM.CopyStyle && templateLineStyle.HasValue &&
                    templateCadObjectType == CadObjectType.Mline && selectedType.cadObjectType == CadObjectType.Mline)
                    PolylineUtils.SetMLineStyle(obj, templateLineStyle.Value.id);
                if (matchVM.CopyLineType && templateLineType.HasValue &&
                    templateCadObjectType == CadObjectType.Polyline && selectedType.cadObjectType == CadObjectType.Polyline)
                    PolylineUtils.SetLineType(obj, templateLineType.Value.name, templateLineType.Value.scale);
                cadCommandLine.WriteMessage(string.Format(Res_Strings.ed_CopyOK, target.Handle));
            }
        }

        /// <summary>
        /// Runs a filtered selection restricted to the given object kinds and returns the chosen
        /// ids, or an empty array when nothing is allowed or the user cancels. Callers then simply
        /// loop zero times.
        /// </summary>
        private ObjectId[] SelectObjects(params CadObjectType[] allowedTypes)
        {
            if (allowedTypes == null || allowedTypes.Length == 0)
                return Array.Empty<ObjectId>();

            var cadTypeCodes = new Dictionary<CadObjectType, string>
            {
                { CadObjectType.Block, "INSERT" },
                { CadObjectType.Polyline, "LWPOLYLINE" },
                { CadObjectType.Mline, "MLINE" }
            };
            // Kinds without a DXF name are dropped and duplicates are merged; if none remain, no
            // prompt is shown.
            string[] codes = allowedTypes
                .Distinct()
                .Where(t => cadTypeCodes.ContainsKey(t))
                .Select(t => cadTypeCodes[t])
                .ToArray();
            if (codes.Length == 0)
                return Array.Empty<ObjectId>();

            // DxfCode.Start accepts a comma-separated list of entity names, so (Polyline, Mline)
            // becomes "LWPOLYLINE,MLINE". Only lightweight polylines and block references (INSERT)
            // match these names.
            var typeValue = string.Join(",", codes);
            var ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            var filter = new SelectionFilter(new TypedValue[] { new TypedValue((int)DxfCode.Start, typeValue) });
            // The same object cannot be picked twice, objects on locked layers are refused and
            // only the current space is searched.
            var opts = new PromptSelectionOptions()
            {
                AllowDuplicates = false,
                RejectObjectsOnLockedLayers = true,
                RejectObjectsFromNonCurrentSpace = true,
                MessageForAdding = Res_Strings.ed_ChooseObjectsForEditing
            };

            var rst = ed.GetSelection(opts, filter);
            if (rst.Status != PromptStatus.OK)
            {
                cadCommandLine.WriteMessage(Res_Strings.ed_userCancel);
                return Array.Empty<ObjectId>();
            }
            return rst.Value.GetObjectIds();
        }

        [CommandMethod("ESMT_MYMLEADER")]
        public void MultiLeaderCommand()
        {
            WrapMethod(CreateMultiLeader);
        }

        /// <summary>
        /// Prompts for one entity, builds label text from its stored data according to its general
        /// type, chooses an anchor point and draws a multileader. Unclassified objects and
        /// cancelled prompts draw nothing.
        /// </summary>
        private void CreateMultiLeader()
        {
            var ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            var options = new PromptEntityOptions(string.Concat(Environment.NewLine, Res_Strings.ed_SelectObject));
            var rst = ed.GetEntity(options);
            // These values are read before the status check but are used only after it passes.
            ObjectId leaderedObject = rst.ObjectId;
            Point3d leaderPoint = rst.PickedPoint;
            string leaderText = string.Empty;
            if (rst.Status != PromptStatus.OK) return;
            var preferences = preferencesRepository.GetPreferences();
            var decimalPlaces = preferences.CoordsNumberOfDecimalPlaces;
            var type = cadUtils.GetTypesFromCADEntity(leaderedObject).type;
            switch (type)
            {
                case SLGeneralType.Structure:
                    // A blank or whitespace response is treated as cancelling the choice between
                    // coordinates and bill of materials.
                    var response = PromptUtils.TwoOptionsCommandPrompt(Res_Strings.ed_MleaderSelectOptions, Res_Strings.ed_CoordinatesOption, Res_Strings.ed_BomOption);
                    if (string.IsNullOrWhiteSpace(response)) return;

                    var structure = factoryCAD.CreateStructureCadModel(leaderedObject);
                    // The anchor is the structure's stored position and not the picked point; it
                    // is set before any UCS conversion below.
                    leaderPoint = new Point3d(structure.X, structure.Y, structure.Z);

                    if (response == Res_Strings.ed_CoordinatesOption)
                    {
                        // Coordinates are converted only when a non-world UCS is current and the
                        // preference asks for it. The inverse UCS matrix maps stored world
                        // coordinates into the current UCS.
                        if (ed.CurrentUserCoordinateSystem != Matrix3d.Identity && preferences.CoordsUseUCS)
                        {
                            var mtrInverse = ed.CurrentUserCoordinateSystem.Inverse();
                            var pointToConvert = new Point3d(structure.X, structure.Y, structure.Z);
                            var convertedPoint = pointToConvert.TransformBy(mtrInverse);
                            structure.X = convertedPoint.X;
                            structure.Y = convertedPoint.Y;
                            structure.Z = convertedPoint.Z;
                        }

                        // The format string holds the configured decimal places; with 2, a value
                        // of 1234.5 prints as "1234.50".
                        var y = structure.Y.ToString($"F{decimalPlaces}");
                        var x = structure.X.ToString($"F{decimalPlaces}");
                        var z = structure.Z.ToString($"F{decimalPlaces}");

                        // The labels are swapped on purpose: "X=" shows the Y value and "Y=" shows
                        // the X value. For X=100 and Y=200 with 2 places, the text is "X=200.00"
                        // and then "Y=100.00".
                        leaderText = preferences.CoordsPrintZ ? $"X={y}\nY={x}\nZ={z}" : $"X={y}\nY={x}";
                    }
                    else leaderText = bomReportGenerator.BomAsPlainText(structure);
                    break;
                case SLGeneralType.Conductor:
                    var leaderedConductor = factoryCAD.CreateConductorCadModel(leaderedObject);
                    // PickedPoint is in UCS, so it is moved to world coordinates before finding
                    // the closest point on the conductor.
                    leaderPoint = cadUtils.GetClosestPointOnLine(rst.PickedPoint.TransformBy(ed.CurrentUserCoordinateSystem), leaderedConductor.Handle);
                    // A number of "0" or a blank number adds no prefix. A multiplier of 1 or less
                    // adds nothing; a larger one is printed before the name with a multiplication
                    // mark.
                    var numberPrefix = leaderedConductor.Number == "0" || string.IsNullOrWhiteSpace(leaderedConductor.Number) ? string.Empty : $"{leaderedConductor.Number}; ";
                    var multiplier = leaderedConductor.Multiplier > 1 ? $"{leaderedConductor.Multiplier}х" : string.Empty;
                    var conductorName = $"{numberPrefix}{multiplier}{leaderedConductor.Name}";

                    var lengths = string.Empty;

                    var conductorSpec = new ConductorSpecificator(rounding, preferencesRepository);
                    // With both preferences on, the second line reads "L=<length> m;
                    // L<suffix>=<plan length> m". With both off, there are no lengths and no line
                    // break, so the label is the name alone.
                    if (preferences.MLeaderShowConductorLength)
                    {
                        var conductorLength = conductorSpec.CalcConductorLength(leaderedConductor);
                        lengths += $"L={conductorLength} {Res_Strings.units_meter}";
                    }

                    if (preferences.MLeaderShowPlanLength)
                    {
                        var planlen = conductorSpec.CalcPlanLength(leaderedConductor);
                        var semicolon = string.IsNullOrWhiteSpace(lengths) ? "" : "; ";
                        lengths += $"{semicolon}L{Res_Strings.mLeaderSuffix}={planlen} {Res_Strings.units_meter}";
                    }
                    var endLine = string.IsNullOrWhiteSpace(lengths) ? "" : Environment.NewLine;

                    leaderText = $"{conductorName}{endLine}{lengths}";
                    break;
                case SLGeneralType.Trench:
                    var leaderedTrench = factoryCAD.CreateTrenchCadModel(leaderedObject);
                    leaderPoint = cadUtils.GetClosestPointOnLine(rst.PickedPoint.TransformBy(ed.CurrentUserCoordinateSystem), leaderedTrench.Handle);
                    // The trench label puts the number on the first line and the name followed by
                    // the tilt angle in degrees on the second.
                    leaderText = $"{leaderedTrench.Number}\n{leaderedTrench.Name} ({leaderedTrench.TiltAngle}°)";
                    break;
                case SLGeneralType.MultiVertices:
                    var linearObj = factoryCAD.CreateLinearObjCadModel(leaderedObject);
                    leaderPoint = cadUtils.GetClosestPointOnLine(rst.PickedPoint.TransformBy(ed.CurrentUserCoordinateSystem), linearObj.Handle);
                    // The length shown is the plan length computed by LinearObjSpecificator.
                    var lenthLinearObj = new LinearObjSpecificator().CalcPlanLength(linearObj);
                    leaderText = $"{linearObj.Name}\nL={lenthLinearObj} {Res_Strings.units_meter}";
                    break;
                default:
                    // Types with no label rule report a message and leave without drawing.
                    cadCommandLine.WriteMessage(Res_Strings.ed_NoDataForMleader);
                    return;
            }

            // Every successful branch reaches this point with both an anchor point and label text
            // set.
            DrawMLeader(leaderPoint, leaderText);
        }
    }
}
