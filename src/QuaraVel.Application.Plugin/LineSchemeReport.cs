/*
 * Draws a single-line scheme of an overhead line in the active drawing, then a table of its
 * conductors. The user picks an insertion point, and a starting pole is chosen: one that no
 * conductor points to. From there the pole graph is walked depth-first. Each pole symbol sits one
 * grid step from its predecessor, along the nearest of four orthogonal directions, joined by lines
 * with optional span labels and attached equipment symbols. Placed poles are recorded in
 * processedHandles so each is drawn once. Draw sets the grid unit and print flags that every later
 * step reads, so it must run first.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using QuaraVel.Core.Entities;
using QuaraVel.Resources;
using QuaraVel.Application.Services;
using Ninject;

namespace QuaraVel.Application.Plugin
{
    public class LineSchemeReport
    {
        /// <summary>
        /// The four screen directions that every conductor angle is snapped to. They drive both
        /// pole placement and label orientation.
        /// </summary>
        private enum Direction { Left, Right, Up, Down}
        /// <summary>
        /// Distance in drawing units between neighbouring poles on the scheme. The default is 15;
        /// Draw replaces it with its argument, or with 20 when span lengths are printed.
        /// </summary>
        private double gridUnit = 15;
        private bool printSpanLengths;
        private bool printPoleNames;
        /// <summary>
        /// Handles of poles already placed. AddSymbol does not recurse into a pole listed here, so
        /// a pole reachable by two paths is drawn only at the point first reached.
        /// </summary>
        private List<string> processedHandles = new List<string>();
        private readonly CADUtils cadUtils;
        private readonly IRounding rounding;
        private readonly IRounding roundingForSpans;
        private readonly IPreferencesRepository preferencesRepository;
        /// <summary>
        /// Two IRounding instances are injected by name. The "conductor" one is handed to
        /// ConductorSpecificator for the table lengths, and the "span" one formats span labels on
        /// the scheme.
        /// </summary>
        public LineSchemeReport(CADUtils cadUtils, [Named("conductor")] IRounding rounding, [Named("span")] IRounding roundingForSpans, IPreferencesRepository preferencesRepository)
        {
            this.cadUtils = cadUtils;
            this.rounding = rounding;
            this.roundingForSpans = roundingForSpans;
            this.preferencesRepository = preferencesRepository;
        }

        /// <summary>
        /// Throws ArgumentException for an empty collection. Returns without drawing anything if
        /// the user does not confirm a point.
        /// </summary>
        public void Draw (List<LineSchemeItem> fullItemCollection, double gridUnit, bool printSpanLengths, bool printPoleNames)
        {
            if (!fullItemCollection.Any())
            {
                throw new ArgumentException("Collection can not be empty");
            }

            this.gridUnit = gridUnit;
            this.printSpanLengths = printSpanLengths;
            this.printPoleNames = printPoleNames;
            if (printSpanLengths)
            {
                // Span lengths need a wider grid step.
                this.gridUnit = 20;
            }

            var userPoint = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.GetPoint(Res_Strings.ed_ChooseInsertPoint);
            if (userPoint.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK) return;
            // Editor.GetPoint returns coordinates in the current UCS, so the point is converted to
            // world coordinates before entities are placed there.
            var insPoint = Converter.ToWCS(userPoint.Value);

            // The root is the first item whose pole handle appears as no conductor's
            // NextPoleHandle, i.e. the start of the line: for A→B→C it picks A. When every pole is
            // some conductor's target, as in a ring, the first item is used instead.
            var pole = fullItemCollection.FirstOrDefault(n => !fullItemCollection.Any(m => m.Conductors.Any(c => c.NextPoleHandle == n.Pole.Handle)));
            if (pole == null) { pole = fullItemCollection.First(); }

            // Only poles reachable from the root through conductors appear on the scheme.
            // GetConductorsData still reads the whole collection, so conductors of unreachable
            // items still get table rows.
            AddSymbol(pole, fullItemCollection, insPoint, Direction.Right);
            var conductorsData = GetConductorsData(fullItemCollection);
            var conductorsTable = CreateConductorsTable(conductorsData);

            TableUtils.DrawTable(conductorsTable);
        }
        /// <summary>
        /// Recursive depth-first placement. The pole symbol is inserted with its rotation snapped
        /// to a right angle and labelled, then marked as processed. For each conductor with a
        /// nonzero span, a line is drawn one grid step in the snapped direction and the next pole
        /// is placed at its end. Equipment symbols go on this pole's point only after all branches
        /// from it are finished. prevConductorDirection is the direction of the conductor that led
        /// here, and it affects label placement.
        /// </summary>
        private void AddSymbol(LineSchemeItem item, List<LineSchemeItem> fullItemCollection, Point3d insPoint, Direction prevConductorDirection = Direction.Right)
        {
            cadUtils.InsertBlockRefepence(item.Pole.SchemeSymbol, insPoint, GetOrthoAngle(item.Pole.BlockRotation)); //установка пикета
            InsertNumberAndName(insPoint, item, prevConductorDirection);

            // Marked before recursing so that a conductor pointing back to this pole cannot draw
            // it a second time.
            processedHandles.Add(item.Pole.Handle);
            foreach (var cond in item.Conductors)
            {
                // A zero-span conductor draws no line and leads to no next pole from this item.
                if (cond.Span == 0) continue;
                // DirectionAngle is handled in degrees (banded at ±45 and ±135), whereas pole
                // BlockRotation is radians and is converted in GetOrthoAngle.
                var orthoDirectionAnge = GetOrthoDirection(cond.DirectionAngle);
                var nextPoint = GetNextPoint(insPoint, cond.DirectionAngle); //установка линии
                InsertLine(insPoint, nextPoint);
                if (printSpanLengths)
                {
                    var spanPoint = GetSpanTextPoint(insPoint, orthoDirectionAnge, true);
                    var spanRadians = DirectionToRadians(orthoDirectionAnge);
                    // The text is rotated 0 on horizontal spans and π/2 on vertical ones, so it
                    // runs along the line.
                    MtextUtils.InsertMText(spanPoint, roundingForSpans.Round(cond.Span).ToString("G"), AttachmentPoint.BottomCenter, spanRadians);
                }
                
                var nextItem = fullItemCollection.FirstOrDefault(n => n.Pole.Handle == cond.NextPoleHandle);//установка след. пикета
                // If the target is missing from the collection or already placed, the line is
                // still drawn to nextPoint but no symbol is added there.
                if (nextItem != null && !processedHandles.Contains(nextItem.Pole.Handle))
                    AddSymbol(nextItem, fullItemCollection, nextPoint, orthoDirectionAnge);
            }
            foreach (var grounding in item.Groundings)
            {
                // Every grounding symbol gets a fixed 315° rotation, given in radians, regardless
                // of the pole's orientation.
                cadUtils.InsertBlockRefepence(grounding.SchemeSymbol, insPoint, 315 * (Math.PI / 180));
            }
            foreach (var serviceLine in item.ServiceLines)
            {
                cadUtils.InsertBlockRefepence(serviceLine.SchemeSymbol, insPoint, serviceLine.BlockRotation ?? 0);
            }
            foreach (var streetlight in item.Streetlights)
            {
                cadUtils.InsertBlockRefepence(streetlight.SchemeSymbol, insPoint);
            }
            foreach (var switchingDevice in item.SwitchingDevices)
            {
                cadUtils.InsertBlockRefepence(switchingDevice.SchemeSymbol, insPoint);
            }
            foreach (var protection in item.OvervoltageProtection)
            {
                cadUtils.InsertBlockRefepence(protection.SchemeSymbol, insPoint);
            }

        }

        /// <summary>
        /// The text is the pole number, with the name on a second line when printPoleNames is set,
        /// placed 2 units above the pole. If the pole was reached going down, or any of its
        /// conductors leads up, a vertical line runs above the pole. In that case the text moves 1
        /// unit left and is right-aligned to stay off the line; otherwise it is centred.
        /// </summary>
        private void InsertNumberAndName(Point3d basePoint, LineSchemeItem item, Direction prevConductorDirection)
        {
            var text = printPoleNames ? item.Pole.Number + "\n" + item.Pole.Name : item.Pole.Number;

            Point3d point;
            AttachmentPoint attachment;
            if (prevConductorDirection == Direction.Down || item.Conductors.Any(n => GetOrthoDirection(n.DirectionAngle) == Direction.Up))
            {
                point = new Point3d(basePoint.X - 1, basePoint.Y + 2, basePoint.Z);
                attachment = AttachmentPoint.BottomRight;
            }
            else
            {
                point = new Point3d(basePoint.X, basePoint.Y + 2, basePoint.Z);
                attachment = AttachmentPoint.BottomCenter;
            }
            MtextUtils.InsertMText(point, text, attachment);
        }

        /// <summary>
        /// Moves one gridUnit from point using the same bands as GetOrthoDirection. Example:
        /// gridUnit 15 and angle 100 fall in [45,135), so (0,0) becomes (0,15). Angles of 135 or
        /// more, or below -135, go left.
        /// </summary>
        private Point3d GetNextPoint(Point3d point, double directionAngle)
        {
            Point3d newPoint;
            if (directionAngle >= -45 && directionAngle < 45)
                newPoint = new Point3d(point.X + this.gridUnit, point.Y, point.Z);
            else if (directionAngle >= 45 && directionAngle < 135)
                newPoint = new Point3d(point.X, point.Y + this.gridUnit, point.Z);
            else if (directionAngle >= -135 && directionAngle < -45)
                newPoint = new Point3d(point.X, point.Y - this.gridUnit, point.Z);
            else
                newPoint = new Point3d(point.X - this.gridUnit, point.Y, point.Z);
            return newPoint;
        }
        /// <summary>
        /// Bands in degrees: [-45,45) is Right, [45,135) is Up, [-135,-45) is Down, and any other
        /// value, including 180 and -180, is Left.
        /// </summary>
        private Direction GetOrthoDirection(double directionAngle)
        {
            if (directionAngle >= -45 && directionAngle < 45)
                return Direction.Right;
            if (directionAngle >= 45 && directionAngle < 135)
                return Direction.Up;
            if (directionAngle >= -135 && directionAngle < -45)
                return Direction.Down;
            return Direction.Left;
        }
        /// <summary>
        /// Applies the same banding to a block rotation in radians and returns the snapped rotation
        /// in radians, or 0 for null. Example: 1.2 rad is about 68.8°, which lies in [45,135), so
        /// the result is π/2.
        /// </summary>
        private double GetOrthoAngle(double? directionAngle)
        {
            if (directionAngle == null) return 0.0d;
            var directionAngleInDegrees = Converter.RadianToDegree(directionAngle.Value);
            if (directionAngleInDegrees >= -45 && directionAngleInDegrees < 45)
                return 0.0d;
            if (directionAngleInDegrees >= 45 && directionAngleInDegrees < 135)
                return Converter.DegreeToRadian(90.0d);
            if (directionAngleInDegrees >= -135 && directionAngleInDegrees < -45)
                return Converter.DegreeToRadian(270.0d);
            return Converter.DegreeToRadian(180.0d);
        }
        /// <summary>
        /// Places the label halfway along the span, half a gridUnit from the pole, and 1 unit to
        /// the side. With aboveLine, horizontal spans get the text above and vertical spans get it
        /// to the left. Example: gridUnit 20, direction Right, base (0,0) gives (10,1).
        /// </summary>
        private Point3d GetSpanTextPoint(Point3d basePoint, Direction direction, bool aboveLine = true)
        {
            const double widthOffset = 1;
            var heightOffset = gridUnit / 2;
            var sign = aboveLine ? 1 : -1;
            switch (direction)
            {
                case Direction.Left:
                    return new Point3d(basePoint.X - heightOffset, basePoint.Y + widthOffset * sign, basePoint.Z);
                case Direction.Right:
                    return new Point3d(basePoint.X + heightOffset, basePoint.Y + widthOffset * sign, basePoint.Z);
                case Direction.Up:
                    return new Point3d(basePoint.X - widthOffset * sign, basePoint.Y + heightOffset, basePoint.Z);
                case Direction.Down:
                    return new Point3d(basePoint.X - widthOffset * sign, basePoint.Y - heightOffset, basePoint.Z);
                default:
                    return basePoint;
            }
        }
        /// <summary>
        /// Left shares Right's 0 and Down shares Up's π/2, so span text on opposite directions gets
        /// the same orientation.
        /// </summary>
        private double DirectionToRadians(Direction direction)
        {
            switch (direction)
            {
                case Direction.Left:
                    return 0;
                case Direction.Right:
                    return 0;
                case Direction.Up:
                    return Math.PI / 2; //90 градусов
                case Direction.Down:
                    return Math.PI / 2; //90 градусов
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Creates a line and appends it to the current space in its own transaction under a
        /// document lock, so each segment is committed separately. A non-default line type is
        /// applied only when ImportStandardLineType returns a non-blank name, and then at scale
        /// 0.25; the scheme itself uses the defaults.
        /// </summary>
        private void InsertLine(Point3d point1, Point3d point2, LineWeight lineWeight = LineWeight.ByLayer, CADUtils.LineType lineType = CADUtils.LineType.Default)
        {
            var line = new Line(point1,	point2);
            line.SetDatabaseDefaults();
            line.LineWeight = lineWeight;
            if (lineType != CADUtils.LineType.Default)
            {
                var standardLineType = cadUtils.ImportStandardLineType(lineType);
                if (!String.IsNullOrWhiteSpace(standardLineType))
                {
                    line.Linetype = standardLineType;
                    line.LinetypeScale = 0.25;
                }
            }

            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (doc.LockDocument())
            {
                using (var trans = doc.Database.TransactionManager.StartTransaction())
                {

                    BlockTableRecord currentSpaceBlock =
                            trans.GetObject(
                                doc.Database.CurrentSpaceId, OpenMode.ForWrite
                            ) as BlockTableRecord;

                    currentSpaceBlock.AppendEntity(line);
                    trans.AddNewlyCreatedDBObject(line, true);
                    trans.Commit();
                }
            }
        }
        /// <summary>
        /// Fixed widths 15, 40, 60, 25 and 25 match the five columns built by GetConductorsData.
        /// Fewer columns throws, because widths[i] is read for each table column.
        /// </summary>
        private Autodesk.AutoCAD.DatabaseServices.Table CreateConductorsTable(DataTable dataTable)
        {
            var widths = new List<double>() { 15, 40, 60, 25, 25 };
            if (dataTable.Columns.Count < widths.Count)
            {
                throw new ArgumentException("Columns quantity is not equal");
            }
            var table = TableUtils.CreateCadTableFromData(dataTable, true, false, TableUtils.TableStyle.SLNormal);
            for (int i = 0; i < table.Columns.Count; i++)
            {
                table.Columns[i].Width = widths[i];
            }
            // Starts at row 1, leaving the first row as is, and left-aligns the wire and
            // pole-number columns of the rows below.
            for (int i = 1; i < table.Rows.Count; i++)
            {
                table.Cells[i, 1].Alignment = CellAlignment.MiddleLeft;
                table.Cells[i, 2].Alignment = CellAlignment.MiddleLeft;
            }
            return table;
        }

        /// <summary>
        /// Builds one string-typed row per distinct conductor handle, keeping the first occurrence,
        /// ordered by conductor number with NaturalComparator. Each row lists the numbers of poles
        /// whose items carry that conductor, with blanks dropped, sorted naturally and joined by ",
        /// ". Plan and full lengths come from ConductorSpecificator.
        /// </summary>
        private DataTable GetConductorsData(List<LineSchemeItem> fullItemCollection)
        {
            var schemeTable = new DataTable();
            schemeTable.Columns.Add(new DataColumn(Res_Strings.sc_Number, Type.GetType("System.String")));
            schemeTable.Columns.Add(new DataColumn(Res_Strings.sc_Wire, Type.GetType("System.String")));
            schemeTable.Columns.Add(new DataColumn(Res_Strings.sc_PoleNumbers, Type.GetType("System.String")));
            schemeTable.Columns.Add(new DataColumn(Res_Strings.sc_SectionLength, Type.GetType("System.String")));
            schemeTable.Columns.Add(new DataColumn(Res_Strings.sc_WireLength, Type.GetType("System.String")));
            var conductors = fullItemCollection.SelectMany(n => n.Conductors).GroupBy(c => c.Conductor.Handle).Select(c => c.FirstOrDefault());
            var sortComparator = new NaturalComparator();
            foreach (var conductor in conductors.OrderBy(n => n.Conductor.Number, sortComparator))
            {
                // A fresh ConductorSpecificator per conductor, using the "conductor" rounding.
                var wireSpec = new ConductorSpecificator(rounding, preferencesRepository);
                double planLength = wireSpec.CalcPlanLength(conductor.Conductor);
                double length = wireSpec.CalcConductorLength(conductor.Conductor);
                var pickets = fullItemCollection.Where(p => p.Conductors.Any(c => c.Conductor.Handle == conductor.Conductor.Handle))
                    .Where(n => !String.IsNullOrWhiteSpace(n.Pole.Number))
                    .Select(n => n.Pole.Number)
                    .OrderBy(n => n, sortComparator);
                var pickestStr = String.Join(", ", pickets);
                schemeTable.Rows.Add(conductor.Conductor.Number,
                                    conductor.Conductor.Name,
                                    pickestStr,
                                    planLength.ToString(),
                                    length.ToString());
            }
            return schemeTable;

        }

    }
}
