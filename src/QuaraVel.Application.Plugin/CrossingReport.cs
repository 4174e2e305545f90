/*
 * Builds a crossing drawing from a CrossingDTO, using the point the user picks as the insertion
 * point. CreateCrossingProfile maps the pole, ground, crossed-object and sag-curve coordinates
 * into a scaled drawing frame. The helpers each return new, unsaved entities: lines, splines,
 * dimensions, a ruler, text, a legend and a band table under the profile. DrawCrossingProfile then
 * writes all of them, in one transaction, into a new uniquely named block. It inserts a reference
 * to that block at the picked point, aligned with the current UCS. Draw then creates a separate
 * summary table and hands it to TableUtils.DrawTable.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Entities.Mech;
using QuaraVel.Resources;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace QuaraVel.Application.Plugin
{
    public class CrossingReport
    {
        /// <summary>
        /// Imports linetypes, finds midpoints and supplies the annotation layer used by the
        /// dimensions.
        /// </summary>
        private readonly CADUtils cadUtils;

        /// <summary>
        /// Drawing colour for each climate mode. Only modes listed here get a sag curve in the
        /// profile. The legend falls back to ACI 7 for any other mode.
        /// </summary>
        private static readonly Dictionary<ClimateConditionsPue, Color> stateColors = new Dictionary<ClimateConditionsPue, Color>
        {
            { ClimateConditionsPue.OptimalTemperature, Color.FromColor(System.Drawing.Color.Magenta) },
            { ClimateConditionsPue.LeastHeatLoad, Color.FromColor(System.Drawing.Color.DarkOrange) },
            { ClimateConditionsPue.MaxHeatLoad, Color.FromColor(System.Drawing.Color.BlueViolet) },
            { ClimateConditionsPue.MaxWind, Color.FromColor(System.Drawing.Color.Blue) },
            { ClimateConditionsPue.MaxWindReliability, Color.FromColor(System.Drawing.Color.Green) },
            { ClimateConditionsPue.MaxIce, Color.FromColor(System.Drawing.Color.Red) },
            { ClimateConditionsPue.LowestTemperature, Color.FromColorIndex(ColorMethod.ByAci, 7) }
        };

        public CrossingReport(CADUtils cadUtils)
        {
            this.cadUtils = cadUtils;
        }

        /// <summary>
        /// If the user cancels the point prompt, nothing is built or drawn. The profile block is
        /// committed before the summary table is created.
        /// </summary>
        public void Draw(CrossingDTO crossing)
        {
            var promptResult = AcadApp.DocumentManager.MdiActiveDocument.Editor.GetPoint(Res_Strings.ed_ChooseInsertPoint);
            if (promptResult.Status != PromptStatus.OK)
                return;

            var insertPoint = Converter.ToWCS(promptResult.Value);
            var objects = CreateCrossingProfile(crossing);
            DrawCrossingProfile(objects, insertPoint);
            var table = CreateCrossingTable(crossing);
            TableUtils.DrawTable(table);
        }

        private DBObjectCollection CreateCrossingProfile(CrossingDTO crossing)
        {
            // Drawing units per real unit. For example, a divisor of 500 gives 1000 / 500 = 2, so
            // a 40 m span is 80 units long. A divisor of zero would make the scale infinite.
            var scaleY = 1000.0 / crossing.ScaleYDivisor;
            var scaleZ = 1000.0 / crossing.ScaleZDivisor;
            var dx = 0.0;
            // dz is the negated, scaled elevation of pole 1's bottom. For example, Z = 120 at
            // scale 2 gives dz = -240.
            var dz = -(crossing.Pole1Bottom.Z * scaleZ);
            var pTransformer = new PointTransformerCADxy(scaleY, scaleZ, dx, dz);

            var p1Bottom = pTransformer.Transform(crossing.Pole1Bottom);
            var p2Bottom = pTransformer.Transform(crossing.Pole2Bottom);
            var p1Top = pTransformer.Transform(crossing.Pole1Top);
            var p2Top = pTransformer.Transform(crossing.Pole2Top);
            var crossedObject = pTransformer.Transform(crossing.CrossedObject);
            var projectionPoint1 = pTransformer.Transform(crossing.CalcResult.ControlMeasurement.FixingPoint1);
            var projectionPoint2 = pTransformer.Transform(crossing.CalcResult.ControlMeasurement.FixingPoint2);
            var conductorPoint = pTransformer.Transform(crossing.CalcResult.ControlMeasurement.PointOnConductor);
            var linePoint = pTransformer.Transform(crossing.CalcResult.ControlMeasurement.PointOnLine);

            // Reciprocal scales are used as Dimlfac so that dimension text shows real lengths. For
            // example, an 80-unit drawing span times 0.5 reads 40.
            var unscaleY = 1 / pTransformer.ScaleY;
            var unscaleZ = 1 / pTransformer.ScaleZ;

            var ents = new DBObjectCollection();

            // Each pole is drawn as a heavy vertical line from its bottom point to its top point.
            ents.Add(CreateLine(p1Bottom, p1Top, conductorColor: null, lineWeight: LineWeight.LineWeight050));
            ents.Add(CreateLine(p2Bottom, p2Top, conductorColor: null, lineWeight: LineWeight.LineWeight050));

            // A sag result whose mode has no entry in stateColors is skipped here, but
            // CreateLegend still lists it.
            foreach (var result in crossing.CalcResult.SagTensionResults)
            {
                if (stateColors.TryGetValue(result.Mode, out var stateColor))
                {
                    ents.Add(CreateSpline(pTransformer.Transform(result.Coordinates), stateColor));
                }
            }
            // A thin dashed line joins the two fixing-point projections of the control
            // measurement.
            ents.Add(CreateLine(projectionPoint1, projectionPoint2, conductorColor: null, lineWeight: LineWeight.LineWeight015, lineType: CADUtils.LineType.DASHED));
            // A crossed conductor gets a straight ground line between the pole bottoms and a small
            // circle at its position. Any other object type becomes a ground break line that
            // passes through the crossed object's point.
            if (crossing.CrossedObjectType == CrossedObjectType.Conductor)
            {
                ents.Add(CreateLine(p1Bottom, p2Bottom, conductorColor: null));
                ents.Add(CreateCircle(crossedObject, 0.5));
            }
            else
            {
                ents.Add(CreateLine(p1Bottom, crossedObject, conductorColor: null));
                ents.Add(CreateLine(crossedObject, p2Bottom, conductorColor: null));
            }
            // The -5 and +5 offsets put the pole-height dimensions left of pole 1 and right of
            // pole 2. The zero-offset pair chains vertically from the crossed object to the
            // conductor point, then to the line point.
            ents.Add(CreateVertLinearDimension(p1Bottom, projectionPoint1, -5, unscaleZ));
            ents.Add(CreateVertLinearDimension(p2Bottom, projectionPoint2, 5, unscaleZ));
            ents.Add(CreateVertLinearDimension(crossedObject, conductorPoint, 0, unscaleZ));
            ents.Add(CreateVertLinearDimension(conductorPoint, linePoint, 0, unscaleZ));

            var dimPoints = new List<Point3d> { p1Bottom, crossedObject, p2Bottom };
            // dimLinesPoint comes back as the lowest dimension line, and the band table is placed
            // below it.
            var dimensions = CreateHorizontalLinearBaselineDimensions(dimPoints, unscaleY, out Point3d dimLinesPoint);

            foreach (var dimension in dimensions)
            {
                ents.Add(dimension);
            }

            // The two label columns total 35 + 15 = 50. The table starts 50 units left of pole 1,
            // so the third column begins exactly under pole 1. The widths of the third and fourth
            // columns match the drawn distances to the crossed object and on to pole 2.
            var columnWides = new List<double> { 35, 15, Math.Abs(p1Bottom.X - crossedObject.X), Math.Abs(crossedObject.X - p2Bottom.X), 15 };
            var tablePoint = new Point3d(p1Bottom.X - 35 - 15, dimLinesPoint.Y - 5, dimLinesPoint.Z);
            ents.Add(CreateCrossingProfileTable(tablePoint, columnWides));

            // 12.5 is half of the 25-unit first row. It puts the pole marks and their connecting
            // line at mid-height of the outline row.
            var cLpole1Point = new Point3d(p1Bottom.X, tablePoint.Y - 12.5, 0);
            var cLpole2Point = new Point3d(p2Bottom.X, tablePoint.Y - 12.5, 0);
            ents.Add(CreateCircle(cLpole1Point, 1));
            ents.Add(CreateCircle(cLpole2Point, 1));
            ents.Add(CreateLine(cLpole1Point, cLpole2Point, lineWeight: LineWeight.ByLayer, lineType: CADUtils.LineType.Default));

            // The offset sums to 35 + 4 = 39, and rows 0 and 1 end 25 + 15 = 40 below the table
            // top. So the wire-mark text sits 1 unit above the bottom of row 1, and 1 unit left of
            // each point. Round(…, 2) drops trailing zeros (12.5), while the F2 format on the
            // middle value keeps them (12.50).
            ents.Add(CreateMText(new Point3d(p1Bottom.X - 1, tablePoint.Y - (15 + 15 + 5 + 0.75 + 2.5 + 0.75), 0), Math.Round(crossing.Pole1LowestFixingPoint.Z, 2).ToString(), AttachmentPoint.BottomLeft, textRotationWCS: Math.PI / 2));
            ents.Add(CreateMText(new Point3d(crossedObject.X - 1, tablePoint.Y - (15 + 15 + 5 + 0.75 + 2.5 + 0.75), 0), crossing.CalcResult.ControlMeasurement.PointOnConductor.Z.ToString("F2"), AttachmentPoint.BottomLeft, textRotationWCS: Math.PI / 2));
            ents.Add(CreateMText(new Point3d(p2Bottom.X - 1, tablePoint.Y - (15 + 15 + 5 + 0.75 + 2.5 + 0.75), 0), Math.Round(crossing.Pole2LowestFixingPoint.Z, 2).ToString(), AttachmentPoint.BottomLeft, textRotationWCS: Math.PI / 2));

            // 15 × 3 + 5 + 4 = 54 places the ground elevations 1 unit above the bottom of row 2,
            // which ends at 55. These values are printed without formatting.
            ents.Add(CreateMText(new Point3d(p1Bottom.X - 1, tablePoint.Y - (15 + 15 + 15 + 5 + 0.75 + 2.5 + 0.75), 0), crossing.Pole1Bottom.Z.ToString(), AttachmentPoint.BottomLeft, textRotationWCS: Math.PI / 2));
            ents.Add(CreateMText(new Point3d(crossedObject.X - 1, tablePoint.Y - (15 + 15 + 15 + 5 + 0.75 + 2.5 + 0.75), 0), crossing.CrossedObject.Z.ToString(), AttachmentPoint.BottomLeft, textRotationWCS: Math.PI / 2));
            ents.Add(CreateMText(new Point3d(p2Bottom.X - 1, tablePoint.Y - (15 + 15 + 15 + 5 + 0.75 + 2.5 + 0.75), 0), crossing.Pole2Bottom.Z.ToString(), AttachmentPoint.BottomLeft, textRotationWCS: Math.PI / 2));

            var ruler = CreateRuler(crossing, pTransformer);
            foreach (var rulerObject in ruler)
            {
                ents.Add(rulerObject);
            }

            // In MText, \P starts a new paragraph and \O turns on overline. The pole number goes
            // on the first line and the overlined name below it, 15 units above the pole top.
            ents.Add(CreateMText(new Point3d(p1Top.X, p1Top.Y + 15, p1Top.Z), crossing.Pole1Number + "\\P\\O" + crossing.Pole1Name, AttachmentPoint.TopCenter));
            ents.Add(CreateMText(new Point3d(p2Top.X, p2Top.Y + 15, p2Top.Z), crossing.Pole2Number + "\\P\\O" + crossing.Pole2Name, AttachmentPoint.TopCenter));

            // Two paragraphs: the vertical scale first, then the horizontal scale. The block is
            // placed 55 units left of pole 1's top.
            string scaleText = $"М 1:{crossing.ScaleZDivisor} ({Res_Strings.mech_cr_Vert})\\P" +
                               $"М 1:{crossing.ScaleYDivisor} ({Res_Strings.mech_cr_Hor})";
            var scaleTextpos = new Point3d(p1Top.X - 55, p1Top.Y, p1Top.Z);
            ents.Add(CreateMText(scaleTextpos, scaleText, AttachmentPoint.TopLeft));

            var legendItems = CreateLegend(crossing.CalcResult.SagTensionResults, new Point3d(scaleTextpos.X, scaleTextpos.Y - 15, scaleTextpos.Z));
            foreach (var item in legendItems)
            {
                ents.Add(item);
            }

            return ents;
        }

        /// <summary>
        /// Walks the enum in declaration order, so legend order does not depend on the order of the
        /// results. A mode appears once however many results share it. Each entry is a 10-unit
        /// coloured line with its name 3 units to the right, and entries step down by 5 units.
        /// </summary>
        private DBObjectCollection CreateLegend(List<SagTensionCalcResult> results, Point3d insertionPoint)
        {
            double offsetY = 0;
            double deltaOffsetY = 5;
            var ents = new DBObjectCollection();

            foreach (ClimateConditionsPue mode in Enum.GetValues(typeof(ClimateConditionsPue)))
            {
                if (results.Any(result => result.Mode == mode))
                {
                    // Falls back to the enum member's name when Dictionaries.StateNames has no
                    // text for the mode.
                    if (!Dictionaries.StateNames.TryGetValue(mode, out string modeText))
                    {
                        modeText = mode.ToString();
                    }
                    if (!stateColors.TryGetValue(mode, out Color stateColor))
                    {
                        stateColor = Color.FromColorIndex(ColorMethod.ByAci, 7);
                    }

                    ents.Add(CreateLine(new Point3d(insertionPoint.X, insertionPoint.Y - offsetY, insertionPoint.Z),
                        new Point3d(insertionPoint.X + 10, insertionPoint.Y - offsetY, insertionPoint.Z),
                        lineWeight: LineWeight.LineWeight035,
                        conductorColor: stateColor));
                    ents.Add(CreateMText(new Point3d(insertionPoint.X + 13, insertionPoint.Y - offsetY, insertionPoint.Z), modeText, AttachmentPoint.MiddleLeft));
                    offsetY = offsetY + deltaOffsetY;
                }
            }

            return ents;
        }

        /// <summary>
        /// Seven columns, 185 units wide in total, with three header rows and one data row. The
        /// merges below join these groups. Columns 0–3 span the three header rows. The normal-mode
        /// heading spans columns 4–6. Sag spans rows 1–2 of column 4. Clearance spans columns 5–6
        /// above the calc and normative sub-headings.
        /// </summary>
        private Table CreateCrossingTable(CrossingDTO crossing)
        {
            var dataTable = new DataTable();
            var columnWides = new List<double> { 10, 40, 35, 25, 25, 25, 25 };
            foreach (var wide in columnWides)
            {
                dataTable.Columns.Add(new DataColumn("", Type.GetType("System.String")));
            }

            for (int i = 0; i < 4; i++)
            {
                dataTable.Rows.Add();
            }

            // The width loop indexes columnWides by table column, so the table needs no more
            // columns than the list has entries.
            var table = TableUtils.CreateCadTableFromData(dataTable, false, false, TableUtils.TableStyle.SLThinLines);
            for (int i = 0; i < table.Columns.Count; i++)
            {
                table.Columns[i].Width = columnWides[i];
            }
            table.Cells[3, 1].Alignment = CellAlignment.MiddleLeft;

            table.Cells[0, 0].TextString = Res_Strings.mech_cr_Number;
            table.Cells[0, 1].TextString = Res_Strings.mech_cr_CrossedObject;
            table.Cells[0, 2].TextString = Res_Strings.mech_cr_Owner;
            table.Cells[0, 3].TextString = Res_Strings.mech_cr_Distance;
            table.Cells[0, 4].TextString = Res_Strings.mech_cr_NormalMode;
            table.Cells[1, 4].TextString = Res_Strings.mech_cr_Sag;
            table.Cells[1, 5].TextString = Res_Strings.mech_cr_Clearance;
            table.Cells[2, 5].TextString = Res_Strings.mech_cr_Calc;
            table.Cells[2, 6].TextString = Res_Strings.mech_cr_Normative;
            if (!Dictionaries.CrossedObjectTypes.TryGetValue(crossing.CrossedObjectType, out var crossedObject))
            {
                crossedObject = crossing.CrossedObjectType.ToString();
            }
            // The owner cell [3,2] and the normative cell [3,6] are left empty. The distance
            // column shows CrossedObject.Y to one decimal.
            table.Cells[3, 0].TextString = "1";
            table.Cells[3, 1].TextString = crossedObject;
            table.Cells[3, 3].TextString = crossing.CrossedObject.Y.ToString("F1");
            table.Cells[3, 4].TextString = crossing.CalcResult.ControlMeasurement.Sag.ToString("F2");
            table.Cells[3, 5].TextString = crossing.CalcResult.ControlMeasurement.Distance.ToString("F2");

            table.MergeCells(CellRange.Create(table, 0, 0, 2, 0));
            table.MergeCells(CellRange.Create(table, 0, 1, 2, 1));
            table.MergeCells(CellRange.Create(table, 0, 2, 2, 2));
            table.MergeCells(CellRange.Create(table, 0, 3, 2, 3));
            table.MergeCells(CellRange.Create(table, 0, 4, 0, 6));
            table.MergeCells(CellRange.Create(table, 1, 4, 2, 4));
            table.MergeCells(CellRange.Create(table, 1, 5, 1, 6));

            table.GenerateLayout();
            return table;
        }

        /// <summary>
        /// A linetype is applied only for a non-default type whose import returns a non-blank name.
        /// Otherwise the line keeps the database default linetype. A null colour keeps the colour
        /// set by SetDatabaseDefaults.
        /// </summary>
        private Line CreateLine(Point3d point1, Point3d point2, Color conductorColor = null, LineWeight lineWeight = LineWeight.ByLayer, CADUtils.LineType lineType = CADUtils.LineType.Default)
        {
            var line = new Line(point1, point2);
            line.SetDatabaseDefaults();
            line.LineWeight = lineWeight;
            if (lineType != CADUtils.LineType.Default)
            {
                var ltypeName = cadUtils.ImportStandardLineType(lineType);
                if (!string.IsNullOrWhiteSpace(ltypeName))
                {
                    line.Linetype = ltypeName;
                    line.LinetypeScale = 0.25;
                }
            }
            if (conductorColor != null)
            {
                line.Color = conductorColor;
            }
            return line;
        }

        /// <summary>
        /// The points must already be in the drawing frame; CreateCrossingProfile passes them
        /// through the transformer first.
        /// </summary>
        private Spline CreateSpline(Point3dCollection points, Color conductorColor)
        {
            // Order 4 (cubic) with fit tolerance 0 makes the spline pass through every sag point. The
            // collection needs enough points to define a curve.
            var spline = new Spline(points, 4, 0.0);
            spline.SetDatabaseDefaults();
            spline.LineWeight = LineWeight.LineWeight035;
            if (conductorColor != null)
            {
                spline.Color = conductorColor;
            }
            return spline;
        }

        /// <summary>
        /// The normal is the Z axis, so the circle lies in the XY plane of the block.
        /// </summary>
        private Circle CreateCircle(Point3d centerPoint, double radius)
        {
            var circle = new Circle(centerPoint, Vector3d.ZAxis, radius);
            circle.SetDatabaseDefaults();
            return circle;
        }

        /// <summary>
        /// previousPoint is never reassigned, so every dimension measures from the leftmost point.
        /// Each one drops a further 5 below the lowest point. For example, with three points the
        /// first dimension line is at minY - 5 and the leftmost-to-rightmost one is at minY - 10,
        /// which is the value returned in lastDimLinePoint. At least two points guarantee that the
        /// loop runs and sets that out value.
        /// </summary>
        private DBObjectCollection CreateHorizontalLinearBaselineDimensions(List<Point3d> points, double dimlfac, out Point3d lastDimLinePoint)
        {
            if (points.Count < 2)
            {
                throw new ArgumentOutOfRangeException("points", "The number of points must be at least two");
            }
            double pointDist = 5;
            double totalDist = 0;
            Point3d previousPoint = points.OrderBy(p => p.X).First();
            var minY = GetMinY(points);
            lastDimLinePoint = new Point3d();
            var ents = new DBObjectCollection();

            foreach (var point in points.OrderBy(p => p.X).Skip(1))
            {
                totalDist = totalDist + pointDist;
                var middlePoint1 = new Point3d(previousPoint.X, minY, previousPoint.Z);
                var middlePoint2 = new Point3d(point.X, minY, point.Z);
                // The dimension text is centred horizontally over the measured span.
                var middlePoint = cadUtils.GetMiddlePoint(middlePoint1, middlePoint2);
                lastDimLinePoint = new Point3d(middlePoint.X, minY - totalDist, middlePoint.Z);
                ents.Add(CreateLinearDimension(previousPoint, point, lastDimLinePoint, dimlfac, true));
            }
            return ents;
        }

        /// <summary>
        /// Returns positive infinity for an empty list. The only caller rejects lists with fewer
        /// than two points first.
        /// </summary>
        private double GetMinY(List<Point3d> points)
        {
            double minY = double.PositiveInfinity;
            foreach (var point in points)
            {
                if (point.Y < minY) minY = point.Y;
            }
            return minY;
        }

        /// <summary>
        /// dimLineDistance shifts the dimension line sideways from the midpoint of the two points:
        /// negative moves it left, positive moves it right.
        /// </summary>
        private RotatedDimension CreateVertLinearDimension(Point3d point1, Point3d point2, double dimLineDistance, double dimlfac)
        {
            var middlePoint = cadUtils.GetMiddlePoint(point1, point2);
            var dimlinePoint = new Point3d(middlePoint.X + dimLineDistance, middlePoint.Y, middlePoint.Z);
            return CreateLinearDimension(point1, point2, dimlinePoint, dimlfac, false);
        }

        /// <summary>
        /// Rotation 0 measures the X distance and π/2 measures the Y distance. Text height 2.5 and
        /// Dimlfac override the current database dimension style for this dimension only.
        /// </summary>
        private RotatedDimension CreateLinearDimension(Point3d point1, Point3d point2, Point3d dimLinePoint, double dimlfac, bool isHorisontal)
        {
            var dimension = new RotatedDimension();
            dimension.SetDatabaseDefaults();
            dimension.XLine1Point = point1;
            dimension.XLine2Point = point2;
            dimension.DimLinePoint = dimLinePoint;
            dimension.DimensionStyle = AcadApp.DocumentManager.MdiActiveDocument.Database.Dimstyle;
            dimension.Layer = cadUtils.MakeLayerForAnnotations();
            dimension.Dimtxt = 2.5;
            dimension.Dimlfac = dimlfac;
            if (isHorisontal)
            {
                dimension.Rotation = 0;
            }
            else
            {
                dimension.Rotation = Math.PI / 2;
            }
            return dimension;
        }

        /// <summary>
        /// The range runs from the floored lowest of the pole bottoms and crossed object to the
        /// ceiled highest of the pole tops and crossed object. For example, 118.4 to 131.2 gives
        /// ticks at 118 through 132, fifteen in all. The crossed object's Z lies inside the range,
        /// so the list always has at least one point and First and Last cannot fail.
        /// </summary>
        private DBObjectCollection CreateRuler(CrossingDTO crossingDTO, PointTransformerCADxy pointTransformer)
        {
            var minZ = Math.Floor(Math.Min(Math.Min(crossingDTO.Pole1Bottom.Z, crossingDTO.Pole2Bottom.Z), crossingDTO.CrossedObject.Z));
            var maxZ = Math.Ceiling(Math.Max(Math.Max(crossingDTO.Pole1Top.Z, crossingDTO.Pole2Top.Z), crossingDTO.CrossedObject.Z));
            // The ticks use pole 1's plan X and Y, so after transformation the ruler lines up with
            // pole 1. It stands 15 units to its left.
            var x = crossingDTO.Pole1Bottom.X;
            var y = crossingDTO.Pole1Bottom.Y;
            var points = new List<SimplePoint3D>();
            for (int z = (int)minZ; z <= maxZ; z++)
            {
                points.Add(new SimplePoint3D(x, y, z));
            }

            var overallPoint = pointTransformer.Transform(points.First());
            var endPoint = pointTransformer.Transform(points.Last());
            var newX = overallPoint.X - 15;

            var ents = new DBObjectCollection();
            ents.Add(CreateLine(new Point3d(newX, overallPoint.Y, 0), new Point3d(newX, endPoint.Y, 0)));

            foreach (var p in points)
            {
                var transformedPoint = pointTransformer.Transform(p);
                // Each tick is 2 units long and points left, with its elevation label
                // right-aligned 4 units further left.
                ents.Add(CreateLine(new Point3d(newX - 2, transformedPoint.Y, 0), new Point3d(newX, transformedPoint.Y, 0)));
                ents.Add(CreateMText(new Point3d(newX - 4, transformedPoint.Y, 0), p.Z.ToString(), AttachmentPoint.MiddleRight));
            }

            return ents;
        }

        /// <summary>
        /// Text height is fixed at 2.5. The requested WCS angle is corrected by GetTextRotationUCS.
        /// </summary>
        private MText CreateMText(Point3d location, string contents, AttachmentPoint attachment = AttachmentPoint.MiddleLeft, double textRotationWCS = 0)
        {
            var mtext = new MText();
            mtext.SetDatabaseDefaults();
            mtext.TextHeight = 2.5;
            mtext.Attachment = attachment;
            mtext.Contents = contents;
            mtext.Location = location;
            mtext.Rotation = GetTextRotationUCS(textRotationWCS);
            return mtext;
        }

        /// <summary>
        /// For example, if the current UCS is rotated 30° about world Z, a requested 90° becomes
        /// 60°.
        /// </summary>
        private double GetTextRotationUCS(double textRotationWCS)
        {
            var editor = AcadApp.DocumentManager.MdiActiveDocument.Editor;
            // создаём вектор OX и Z. Ось Oz используется для возможной поддержки отрицательных углов
            var ox = new Vector3d(1, 0, 0);
            var iz = new Vector3d(0, 0, 1);

            // получаем вектор оси OX текущей ПСК
            var vec = editor.CurrentUserCoordinateSystem.CoordinateSystem3d.Xaxis;

            // определяем угол изменения ПСК
            var angleUCS = ox.GetAngleTo(vec, iz);

            // компенсируем его
            return textRotationWCS - angleUCS;
        }

        private void DrawCrossingProfile(DBObjectCollection ents, Point3d point)
        {
            var doc = AcadApp.DocumentManager.MdiActiveDocument;
            var db = doc.Database;
            var ed = doc.Editor;
            // The document lock is needed to write to the database. If anything throws before
            // Commit, disposing the transaction discards the block and its entities.
            using (doc.LockDocument())
            using (var tr = db.TransactionManager.StartTransaction())
            {
                if (!(tr.GetObject(db.BlockTableId, OpenMode.ForRead) is BlockTable bt))
                {
                    tr.Abort();
                    return;
                }
                // A new GUID name gives each run its own block definition. The collision check
                // aborts with a message instead of overwriting a definition.
                var blockName = $"SL_cross_{Guid.NewGuid()}";
                if (bt.Has(blockName))
                {
                    ed.WriteMessage(Res_Strings.ed_BlockNameIsTaken);
                    tr.Abort();
                    return;
                }
                var btr = new BlockTableRecord()
                {
                    Name = blockName,
                    Origin = new Point3d(0.0, 0.0, 0.0)
                };
                bt.UpgradeOpen();
                ObjectId crossingBlockOid = bt.Add(btr);

                tr.AddNewlyCreatedDBObject(btr, add: true);
                // Every object in the collection is cast to Entity. Each must be new and not yet
                // owned by the database, which holds because every helper above creates fresh
                // objects.
                foreach (Entity ent in ents)
                {
                    btr.AppendEntity(ent);
                    tr.AddNewlyCreatedDBObject(ent, add: true);
                }

                var curSpace = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                var blockRef = new BlockReference(new Point3d(0.0, 0.0, 0.0), crossingBlockOid);
                // The reference is built at the origin and rotated into the current UCS first.
                // Position is then set, so the picked point replaces the translation from the UCS
                // transform.
                blockRef.TransformBy(ed.CurrentUserCoordinateSystem);
                blockRef.Position = point;
                curSpace.AppendEntity(blockRef);
                tr.AddNewlyCreatedDBObject(blockRef, add: true);
                tr.Commit();
            }
        }

        /// <summary>
        /// Builds the four-row band under the profile: outline, wire marks, profile marks and
        /// picketage. Only the first cell of each row holds a label. The rows are filled with pole
        /// marks and rotated elevation text that CreateCrossingProfile draws over them.
        /// </summary>
        private Table CreateCrossingProfileTable(Point3d insertionPoint, List<double> columnWides)
        {
            var dataTable = new DataTable();
            foreach (var wide in columnWides)
            {
                dataTable.Columns.Add(new DataColumn("", Type.GetType("System.String")));
            }
            // A one-element array fills only the first column, so the other cells in the row stay
            // empty.
            dataTable.Rows.Add(new object[] { Res_Strings.mech_cr_Outline });
            dataTable.Rows.Add(new object[] { Res_Strings.mech_cr_WireMarks });
            dataTable.Rows.Add(new object[] { Res_Strings.mech_cr_ProfileMarks });
            dataTable.Rows.Add(new object[] { Res_Strings.mech_cr_Picketage });
            var table = TableUtils.CreateCadTableFromData(dataTable, false, false, TableUtils.TableStyle.SLThinLines);
            // Rows 0–2 get 25, 15 and 15 units. CreateCrossingProfile's vertical offsets (12.5, 39
            // and 54) depend on these heights. Row 3 keeps its default height.
            table.Rows[0].Height = 25;
            table.Rows[1].Height = 15;
            table.Rows[2].Height = 15;
            for (int i = 0; i < table.Columns.Count; i++)
            {
                table.Columns[i].Width = columnWides[i];
            }

            for (int j = 0; j < table.Rows.Count; j++)
            {
                table.Cells[j, 0].Alignment = CellAlignment.MiddleLeft;
            }
            
            // Position is set before GenerateLayout so the layout is computed at its final place.
            table.Position = insertionPoint;

            table.GenerateLayout();
            return table;
        }
    }
}
