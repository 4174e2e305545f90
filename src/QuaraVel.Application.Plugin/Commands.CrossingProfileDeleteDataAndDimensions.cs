/*
 * Draws an overhead-line crossing profile as a new block and inserts it at a point the user picks.
 * It also provides two commands: one removes stored XML data from selected entities, the other
 * repeatedly dimensions picked polylines. DrawCrossing builds every entity in the local
 * coordinates of a block whose origin (0,0) is pole 1's ground. Heights above that origin are
 * drawing units; the stamp table sits below y = -8. CreateText and CreatePointCollection are
 * helpers that DrawCrossing uses. The dimension command keeps its tolerance settings across
 * prompts until the user cancels.
 */
using System;
using System.Linq;
using System.Windows;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using QuaraVel.Core.Entities;
using QuaraVel.Infrastructure.FileIO;
using QuaraVel.Resources;
using Spline = Autodesk.AutoCAD.DatabaseServices.Spline;

namespace QuaraVel.Application.Plugin
{
    using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

    public partial class Commands
    {
        /// <summary>
        /// Fills one new block definition with the wire curve, chord, ground profile, poles, stamp
        /// table, labels, dimensions and a height scale, then inserts one reference to it.
        /// Everything is added in one transaction, which commits only at the end.
        /// </summary>
        public void DrawCrossing(Crossing model)
        {
            var ed = Application.DocumentManager.MdiActiveDocument.Editor;
            var db = HostApplicationServices.WorkingDatabase;
            var opts = new PromptPointOptions(Res_Strings.ed_ChooseInsertPoint);
            var result = ed.GetPoint(opts);
            // A cancelled or failed point prompt ends the command before anything is opened or
            // changed.
            if (result.Status != PromptStatus.OK)
            {
                return;
            }
            using (ed.Document.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // If the block table cannot be read as a BlockTable, the transaction is
                    // aborted and nothing is drawn.
                    if (tr.GetObject(db.BlockTableId, OpenMode.ForRead) is not BlockTable bt)
                    {
                        tr.Abort();
                        return;
                    }

                    // The GUID suffix makes each call produce its own block definition, so
                    // repeated runs do not share or overwrite geometry.
                    var blockName = "LEP_cross_" + Guid.NewGuid();
                    if (bt.Has(blockName))
                    {
                        cadCommandLine.WriteMessage(Res_Strings.ed_BlockNameIsTaken);
                        return;
                    }

                    var btr = new BlockTableRecord
                    {
                        Name = blockName,
                        Origin = new Point3d(0, 0, 0)
                    };
                    // The block table was opened for read; it must be upgraded to write before Add
                    // can insert the new record.
                    bt.UpgradeOpen();
                    var blockId = bt.Add(btr);
                    tr.AddNewlyCreatedDBObject(btr, true);

                    // Pole 2's ground height relative to pole 1's ground, which is the block
                    // origin; e.g. Pole1_Z = 120 and Pole2_Z = 123.5 give 3.5.
                    var pole2GroundZ = (model.Pole2_Z - model.Pole1_Z);
                    // The 11 fit points sample model.GetWire_Z across the span; order 4 gives a
                    // cubic spline, and fit tolerance 0 makes the curve pass through every sample.
                    var spline = new Spline(CreatePointCollection(model), 4, 0);
                    spline.SetDatabaseDefaults();
                    spline.LineWeight = LineWeight.LineWeight050;
                    btr.AppendEntity(spline);
                    tr.AddNewlyCreatedDBObject(spline, true);

                    // Straight chord between the wire heights at both ends of the span, drawn
                    // alongside the sagging curve.
                    var line = new Line(
                        new Point3d(0, model.GetWire_Z(0), 0),
                        new Point3d(model.Span, model.GetWire_Z(model.Span), 0));
                    line.SetDatabaseDefaults();
                    btr.AppendEntity(line);
                    tr.AddNewlyCreatedDBObject(line, true);

                    var polyline = new Polyline();
                    polyline.SetDatabaseDefaults();
                    polyline.AddVertexAt(0, new Point2d(0, 0), 0, 0, 0);
                    // Ground profile through the crossed object's ground point, with its height
                    // taken relative to pole 1's ground so it matches the block origin.
                    polyline.AddVertexAt(1, new Point2d(model.Object_DistanceToPole1, model.Object_Z - model.Pole1_Z), 0, 0, 0);
                    polyline.AddVertexAt(2, new Point2d(model.Span, pole2GroundZ), 0, 0, 0);
                    btr.AppendEntity(polyline);
                    tr.AddNewlyCreatedDBObject(polyline, true);

                    // Pole 1 is drawn from its ground up to the wire height. Pole 2 below runs
                    // from pole2GroundZ to the wire, so its height is measured from its own ground.
                    line = new Line(
                        new Point3d(0, 0, 0),
                        new Point3d(0, model.Wire_Z_onPole1, 0));
                    line.SetDatabaseDefaults();
                    line.LineWeight = LineWeight.LineWeight100;
                    btr.AppendEntity(line);
                    tr.AddNewlyCreatedDBObject(line, true);

                    line = new Line(
                        new Point3d(model.Span, pole2GroundZ, 0),
                        new Point3d(model.Span, model.GetWire_Z(model.Span), 0));
                    line.SetDatabaseDefaults();
                    line.LineWeight = LineWeight.LineWeight100;
                    btr.AppendEntity(line);
                    tr.AddNewlyCreatedDBObject(line, true);

                    // The page is at least 50 units wide and grows with the span: Span = 30 keeps
                    // 50, Span = 80 gives 95.
                    var pageMargin = 15;
                    double pageWidth = 50;
                    if (pageWidth <model.Span + pageMargin)
                    {
                        pageWidth = model.Span + pageMargin;
                    }
                    // The description text sits 30 units left of the right page edge. The height
                    // scale is hung at x = -pageMargin.
                    var textX = pageWidth - 30;
                    var stampX = -pageMargin;
                    // Подпись
                    var tableDescription = new MText();
                    tableDescription.SetDatabaseDefaults();
                    tableDescription.Location = new Point3d(textX, 50, 0);
                    tableDescription.TextHeight = 1.5;
                    // \P is the MText paragraph break; the {\H0.7x;\S^…;} groups render smaller
                    // stacked subscripts after L and f.
                    var br = @"\P";
                    tableDescription.Contents = $"{Res_Strings.cr_crossingN}{model.Crossing_Number}{br}" +
                                                "L{\\H0.7x;\\S^проект.;} = " + $"{model.Span:N1} {Res_Strings.units_meter}{br}" +
                                                "(f{\\H0.7x;\\S^c;} = " + $"{model.Wire_SagMid} {Res_Strings.units_meter}){br}" +
                                                $"f = {model.Wire_Sag:N2} {Res_Strings.units_meter}{br}" +
                                                $"Δh = {model.Clearance:N2} {Res_Strings.units_meter} ({Res_Strings.cr_PUE} > ?? {Res_Strings.units_meter})";
                    btr.AppendEntity(tableDescription);
                    tr.AddNewlyCreatedDBObject(tableDescription, true);

                    // Рамка штампа
                    polyline = new Polyline();
                    polyline.SetDatabaseDefaults();
                    // -(pageMargin - 7) is -8, the stamp frame's top edge. The last vertex repeats
                    // the first, so the rectangle is closed.
                    polyline.AddVertexAt(0, new Point2d(-50, -(pageMargin - 7)), 0, 0, 0);
                    polyline.AddVertexAt(1, new Point2d(pageWidth, -(pageMargin - 7)), 0, 0, 0);
                    polyline.AddVertexAt(2, new Point2d(pageWidth, -84), 0, 0, 0);
                    polyline.AddVertexAt(3, new Point2d(-50, -84), 0, 0, 0);
                    polyline.AddVertexAt(4, new Point2d(-50, -(pageMargin - 7)), 0, 0, 0);
                    btr.AppendEntity(polyline);
                    tr.AddNewlyCreatedDBObject(polyline, true);

                    // Горизонтальные линии штампа
                    for (var i = 0; i <= 5; i++)
                    {
                        line = new Line(
                            new Point3d(-50, -48 - 6 * i, 0),
                            new Point3d(pageWidth, -48 - 6 * i, 0));
                        line.SetDatabaseDefaults();
                        btr.AppendEntity(line);
                        tr.AddNewlyCreatedDBObject(line, true);
                    }

                    polyline = new Polyline();
                    polyline.SetDatabaseDefaults();
                    // Vertical bar of the height scale at x = -pageMargin, running from the stamp
                    // bottom up to y = 16, doubled 0.5 units to its left.
                    polyline.AddVertexAt(0, new Point2d(-pageMargin, -84), 0, 0, 0);
                    polyline.AddVertexAt(1, new Point2d(-pageMargin, 16), 0, 0, 0);
                    polyline.AddVertexAt(2, new Point2d(-pageMargin - 0.5, 16), 0, 0, 0);
                    polyline.AddVertexAt(3, new Point2d(-pageMargin - 0.5, -(pageMargin - 7)), 0, 0, 0);
                    btr.AppendEntity(polyline);
                    tr.AddNewlyCreatedDBObject(polyline, true);

                    // Вертикальные линии штампа
                    line = new Line(
                        new Point3d(0, 0, 0),
                        new Point3d(0, -84, 0));
                    line.SetDatabaseDefaults();
                    btr.AppendEntity(line);
                    tr.AddNewlyCreatedDBObject(line, true);

                    // Pole 2's column line starts at its own ground height, pole2GroundZ, not at
                    // 0.
                    line = new Line(
                        new Point3d(model.Span, pole2GroundZ, 0),
                        new Point3d(model.Span, -84, 0));
                    line.SetDatabaseDefaults();
                    btr.AppendEntity(line);
                    tr.AddNewlyCreatedDBObject(line, true);

                    // Столбики штампа
                    line = new Line(
                        new Point3d(model.Object_DistanceToPole1, model.GetWire_Z(model.Object_DistanceToPole1) + model.SagOfWire(), 0),
                        new Point3d(model.Object_DistanceToPole1, -78, 0));
                    line.SetDatabaseDefaults();
                    btr.AppendEntity(line);
                    tr.AddNewlyCreatedDBObject(line, true);

                    // Необходимые надписи
                    var text = CreateText(string.Format(Res_Strings.cr_Number, model.Pole1_Number), -2, model.Wire_Z_onPole1 + 3);
                    btr.AppendEntity(text);
                    tr.AddNewlyCreatedDBObject(text, true);

                    // Pole 2's label height adds pole2GroundZ, because Wire_Z_onPole2 is measured from
                    // pole 2's own ground.
                    text = CreateText(string.Format(Res_Strings.cr_Number, model.Pole2_Number), model.Span - 2, pole2GroundZ + model.Wire_Z_onPole2 + 3);
                    btr.AppendEntity(text);
                    tr.AddNewlyCreatedDBObject(text, true);

                    // Rotation 1.570796327 is π/2 radians, so the ground and wire heights are
                    // written vertically inside the stamp columns.
                    text = CreateText(model.Pole1_Z.ToString(), -0.5, -65.5, 1.25, 1.570796327);
                    btr.AppendEntity(text);
                    tr.AddNewlyCreatedDBObject(text, true);

                    text = CreateText(model.Pole2_Z.ToString(), model.Span - 0.5, -65.5, 1.25, 1.570796327);
                    btr.AppendEntity(text);
                    tr.AddNewlyCreatedDBObject(text, true);

                    text = CreateText((model.Pole1_Z + model.Wire_Z_onPole1).ToString(), -0.5, -83.5, 1.25, 1.570796327);
                    btr.AppendEntity(text);
                    tr.AddNewlyCreatedDBObject(text, true);

                    text = CreateText((model.Pole2_Z + model.Wire_Z_onPole2).ToString(), model.Span - 0.5, -83.5, 1.25, 1.570796327);
                    btr.AppendEntity(text);
                    tr.AddNewlyCreatedDBObject(text, true);

                    text = CreateText(model.Object_Z.ToString(), model.Object_DistanceToPole1 - 0.5, -77.5, 1.25, 1.570796327);
                    btr.AppendEntity(text);
                    tr.AddNewlyCreatedDBObject(text, true);

                    text = CreateText(Res_Strings.cr_ProfileMarks, -49, -52, 1.5);
                    btr.AppendEntity(text);
                    tr.AddNewlyCreatedDBObject(text, true);

                    text = CreateText(Res_Strings.cr_Distance, -49, -58, 1.5);
                    btr.AppendEntity(text);
                    tr.AddNewlyCreatedDBObject(text, true);

                    text = CreateText(Res_Strings.cr_InstallationMarks, -49, -64, 1.5);
                    btr.AppendEntity(text);
                    tr.AddNewlyCreatedDBObject(text, true);

                    text = CreateText(Res_Strings.cr_Spanlength, -49, -70, 1.5);
                    btr.AppendEntity(text);
                    tr.AddNewlyCreatedDBObject(text, true);

                    text = CreateText(Res_Strings.cr_TopMarker, -49, -74.5, 1.5);
                    btr.AppendEntity(text);
                    tr.AddNewlyCreatedDBObject(text, true);

                    text = CreateText(Res_Strings.cr_ofCrossedStructure, -49, -77, 1.5);
                    btr.AppendEntity(text);
                    tr.AddNewlyCreatedDBObject(text, true);

                    text = CreateText(Res_Strings.cr_BottomWireMarks, -49, -82, 1.5);
                    btr.AppendEntity(text);
                    tr.AddNewlyCreatedDBObject(text, true);

                    // The height passed to CreateText is overridden here, making this caption
                    // larger than the row captions.
                    text = CreateText(Res_Strings.cr_Outline, -48, -29, 1.5);
                    text.Height = 2.5;
                    btr.AppendEntity(text);
                    tr.AddNewlyCreatedDBObject(text, true);

                    // Horizontal dimension of the full span on the -70 row. Using XLine1Point as
                    // DimLinePoint puts the dimension line on the row itself.
                    var dimension = new RotatedDimension();
                    dimension.SetDatabaseDefaults();
                    dimension.XLine1Point = new Point3d(0, -70, 0);
                    dimension.XLine2Point = new Point3d(model.Span, -70, 0);
                    dimension.DimLinePoint = dimension.XLine1Point;
                    // Takes the database's current dimension style, then overrides text height and
                    // keeps the measurement scale factor at 1.
                    dimension.DimensionStyle = db.Dimstyle;
                    dimension.Dimtxt = 1.25;
                    dimension.Dimlfac = 1;
                    btr.AppendEntity(dimension);
                    tr.AddNewlyCreatedDBObject(dimension, true);

                    // Dimensions the distance from pole 1 to the crossed object on the -58 row.
                    dimension = new RotatedDimension();
                    dimension.SetDatabaseDefaults();
                    dimension.XLine1Point = new Point3d(0, -58, 0);
                    dimension.XLine2Point = new Point3d(model.Object_DistanceToPole1, -58, 0);
                    dimension.DimLinePoint = dimension.XLine1Point;
                    dimension.DimensionStyle = db.Dimstyle;
                    dimension.Dimtxt = 1.25;
                    dimension.Dimlfac = 1;
                    btr.AppendEntity(dimension);
                    tr.AddNewlyCreatedDBObject(dimension, true);

                    // ost becomes the y offset of the first whole height that is a multiple of 4,
                    // and step its distance above trunc(Pole1_Z). For Pole1_Z = 123.4, ost starts
                    // at -0.4; i = 1 hits 124, giving ost = 0.6 and step = 1.
                    double ost = 0;
                    int step = 0;
                    step = 0;
                    ost = Math.Truncate(model.Pole1_Z) - model.Pole1_Z;
                    // Any four consecutive integers contain exactly one multiple of 4, so exactly
                    // one i matches. For negative heights, truncation toward zero still works:
                    // Pole1_Z = -1.4 gives ost = 0.4, then i = 1 reaches 0 and ost = 1.4.
                    for (var i = 0; i <= 3; i++)
                    {
                        if (Math.IEEERemainder(Math.Truncate(model.Pole1_Z) + i, 4) == 0)
                        {
                            ost += i;
                            step = i;
                        }
                    }

                    // Деления
                    for (var i = -3; i <= 5; i++)
                    {
                        if ((ost + 4 * i) > -8 & (ost + 4 * i) < 15)
                        {
                            line = new Line(
                                new Point3d(stampX - 6, ost + 4 * i, 0),
                                new Point3d(-pageMargin, ost + 4 * i, 0));
                            line.SetDatabaseDefaults();
                            btr.AppendEntity(line);
                            tr.AddNewlyCreatedDBObject(line, true);

                            text = CreateText((Math.Truncate(model.Pole1_Z) + step + 4 * i).ToString(), stampX - 6, ost + 0.5 + 4 * i);
                            btr.AppendEntity(text);
                            tr.AddNewlyCreatedDBObject(text, true);
                        }
                    }

                    // Маленькие деления
                    for (var i = -5; i <= 5; i++)
                    {
                        if ((ost + 2 + 4 * i) > -8 & (ost + 2 + 4 * i) < 16)
                        {
                            line = new Line(
                                new Point3d(stampX - 2, ost + 2 + 4 * i, 0),
                                new Point3d(-pageMargin, ost + 2 + 4 * i, 0));
                            line.SetDatabaseDefaults();
                            btr.AppendEntity(line);
                            tr.AddNewlyCreatedDBObject(line, true);
                        }
                    }

                    // Мелкие деления
                    for (var i= -7; i <= 7; i++)
                    {
                        if ((ost + 1 + 2 * i) > -8 & (ost + 1 + 2 * i) < 16)
                        {
                            line = new Line(
                                new Point3d(stampX - 0.5, ost + 1 + 2 * i, 0),
                                new Point3d(-pageMargin, ost + 1 + 2 * i, 0));
                            line.SetDatabaseDefaults();
                            btr.AppendEntity(line);
                            tr.AddNewlyCreatedDBObject(line, true);
                        }
                    }

                    // The reference goes into whichever space is current, so the profile lands in
                    // model or paper space as the user is working.
                    var insertSpace = tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;

                    // The block origin (pole 1's ground) is placed at the picked point after
                    // converting it with Converter.ToWCS.
                    var br2 = new BlockReference(Converter.ToWCS(result.Value), blockId);
                    insertSpace.AppendEntity(br2);

                    tr.AddNewlyCreatedDBObject(br2, true);

                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Builds a single-line text entity at (x, y) in block coordinates. Height defaults to 1.5,
        /// and rotation is in radians.
        /// </summary>
        private DBText CreateText(string text, double x, double y, double height = 1.5, double rotation = 0)
        {
            var dBText = new DBText();
            dBText.SetDatabaseDefaults();
            dBText.Position = new Point3d(x, y, 0);
            dBText.Height = height;
            dBText.Rotation = rotation;
            dBText.TextString = text;
            return dBText;
        }

        /// <summary>
        /// Samples the wire at 11 evenly spaced x positions from 0 to Span inclusive; e.g. Span =
        /// 100 gives x = 0, 10, …, 100.
        /// </summary>
        private Point3dCollection CreatePointCollection(Crossing model)
        {
            var collection = new Point3dCollection();
            for (var i = 0; i <= 10; i++)
            {
                var x = i * model.Span / 10;
                collection.Add(new Point3d(x, model.GetWire_Z(x), 0));
            }
            return collection;
        }

        [CommandMethod("ESMT_DELETE_DATA", CommandFlags.Modal)]
        public void DeleteDataCommand()
        {
            WrapMethod(DeleteData);
        }

        /// <summary>
        /// Uses the pre-selected objects if there are any; otherwise it asks for a selection
        /// limited by a type filter.
        /// </summary>
        public void DeleteData()
        {
            var cad = Application.DocumentManager.MdiActiveDocument;
            var ed = cad.Editor;
            var selectionResult = ed.SelectImplied();

            if (selectionResult.Status != PromptStatus.OK)
            {
                // The <or … or> operator pair lets the prompt accept block references, lightweight
                // polylines or multilines. A pre-selection does not pass through this filter.
                var filterList = new[]
                {
                    new TypedValue((int) DxfCode.Operator, "<or"),
                    new TypedValue((int) DxfCode.Start,    "INSERT"),
                    new TypedValue((int) DxfCode.Start,    "LWPOLYLINE"),
                    new TypedValue((int) DxfCode.Start,    "MLINE"),
                    new TypedValue((int) DxfCode.Operator, "or>")
                };
                var filter = new SelectionFilter(filterList);

                selectionResult = ed.GetSelection(filter);
            }

            if (selectionResult.Status != PromptStatus.OK)
            {
                return;
            }

            // The ids are passed through cadUtils.FilterLockedObjects before anything is deleted;
            // an empty result ends the command with a message.
            var objIds = cadUtils.FilterLockedObjects(selectionResult.Value.GetObjectIds().ToList());

            if (!objIds.Any())
            {
                cadCommandLine.WriteMessage(Res_Strings.ed_NoObjectsSelected);
                return;
            }

            // Nothing is deleted unless the user confirms the warning.
            if (!Confirm(Res_Strings.deleteXData, Res_Strings.Warning, yesNo: false))
            {
                return;
            }

            var successfullyDeletedCount = 0;
            var failureCount = 0;

            // Each entity is handled on its own, so one failure does not stop the rest. The two
            // counts are reported together at the end.
            foreach (var id in objIds)
            {
                var isDeleted = ExtDictUtils.DeleteXMLFromCADEntity(id);

                if (isDeleted)
                {
                    successfullyDeletedCount++;
                }
                else
                {
                    failureCount++;
                }
            }

            cadCommandLine.WriteMessage(string.Format(Res_Strings.dataSuccessfullyDeleted, successfullyDeletedCount, failureCount));
        }

        [CommandMethod("ESMT_DRAW_DIMENSIONS")]
        public void DrawDimensionsCommand()
        {
            WrapMethod(DrawDimensions);
        }

        /// <summary>
        /// Loops on polyline prompts until the user cancels. The tolerances and poles-only flag
        /// start at 0.2, 1 and true, and any change made through the options keyword lasts for the
        /// rest of the loop.
        /// </summary>
        private void DrawDimensions()
        {
            var ed = Application.DocumentManager.MdiActiveDocument.Editor;
            var blockToLineTolerance = 0.2;
            double angleTolerance = 1;

            bool polesOnly = true;

            while (true)
            {
                var entityOptions = new PromptEntityOptions(Environment.NewLine + Res_Strings.dim_SelectFlatPolyline);

                entityOptions.SetRejectMessage(Environment.NewLine + Res_Strings.ed_InvalidObjectType);
                // exactMatch true accepts only the lightweight Polyline class and rejects derived
                // types.
                entityOptions.AddAllowedClass(typeof(Polyline), true);
                entityOptions.Keywords.Add(Res_Strings.dim_Options);
                var result = ed.GetEntity(entityOptions);
                // Choosing the options keyword edits the settings by reference and prompts again
                // without drawing.
                if (result.Status == PromptStatus.Keyword)
                {
                    SetDimOptions(ref blockToLineTolerance, ref angleTolerance, ref polesOnly);
                    continue;
                }
                // Any status other than OK or the keyword, such as a cancel, ends the loop.
                if (result.Status != PromptStatus.OK)
                {
                    break;
                }
                // The picked point is converted to world coordinates before JigDimensions uses it
                // together with the current settings.
                var p = Converter.ToWCS(result.PickedPoint);
                JigDimensions(result.ObjectId, p, blockToLineTolerance, angleTolerance, polesOnly);
            }
        }
    }
}
