/*
 * Builds two kinds of output from selected drawing objects: a line scheme that ties equipment and
 * conductor spans to poles, and a list of cables. LineScheme sorts the selection into poles,
 * equipment groups and conductor polylines. It attaches equipment to poles by distance, then walks
 * each conductor to order its poles and work out spans and direction angles before passing the
 * poles to LineSchemeReport. ListOfCables and ListOfCables2 share the same select-or-prompt logic
 * for cable polylines. The first draws a table from CreateListOfCables through ListOfCablesReport;
 * the second builds its table with CreateListOfCables2 and writes it to an Excel workbook through
 * SaveListOfCables. Every distance test converts drawing units with cadUtils.ConvertUnitsToMeters
 * and compares the result with the precision field.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using QuaraVel.Resources;
using QuaraVel.Infrastructure.FileIO;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using QuaraVel.Core.Entities;
using QuaraVel.Application.Services;
using System.Windows;

namespace QuaraVel.Application.Plugin {
    public partial class Commands {
        /// <summary>
        /// Runs in a fixed order: selection, classification, a direction check, equipment-to-pole
        /// matching, conductor-to-pole matching, span calculation, pruning of unmatched poles, a
        /// distance prompt and drawing. Each stage reads lists filled by the stages before it, so
        /// they can't be reordered.
        /// </summary>
        private void LineScheme() {
            Document cadApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = cadApplication.Editor;

            // A pick-first selection is used as it stands; the user is prompted only when there is
            // none.
            PromptSelectionResult selection = ed.SelectImplied();
            if (selection.Status != PromptStatus.OK) {
                // The <or … or> operator pair makes the filter accept block references or
                // lightweight polylines in a single prompt.
                TypedValue[] typedValue = new TypedValue[] {
                    new TypedValue((int)DxfCode.Operator, "<or"),
                    new TypedValue((int)DxfCode.Start, "INSERT"),
                    new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),
                    new TypedValue((int)DxfCode.Operator, "or>")
                };
                SelectionFilter filter = new SelectionFilter(typedValue);
                selection = ed.GetSelection(filter);
            }

            if (selection.Status != PromptStatus.OK) {
                return;
            }

            // Locked objects are dropped, so a selection made entirely of locked entities ends
            // with the "no objects" message.
            List<ObjectId> selectedIds = cadUtils.FilterLockedObjects(selection.Value.GetObjectIds().ToList());
            if (!selectedIds.Any()) {
                cadCommandLine.WriteMessage(Res_Strings.ed_NoObjectsSelected);
                return;
            }

            List<LineSchemeItem> poles = new List<LineSchemeItem>();
            List<StructureCadModel> serviceLines = new List<StructureCadModel>();
            List<StructureCadModel> groundings = new List<StructureCadModel>();
            List<StructureCadModel> streetlights = new List<StructureCadModel>();
            List<StructureCadModel> switchingDevices = new List<StructureCadModel>();
            List<StructureCadModel> overvoltageProtections = new List<StructureCadModel>();
            List<StructureCadModel> otherObjects = new List<StructureCadModel>();

            
            List<ConductorCadModel> conductors = new List<ConductorCadModel>();
            List<Tuple<ObjectId, Point3d, Point3d>> conductorsStartEndCoordinates = new List<Tuple<ObjectId, Point3d, Point3d>>();

            // Only the second item of GetTypesFromCADEntity decides the branch; entities of any
            // other general type are skipped silently.
            foreach (ObjectId selectedId in selectedIds) {
                SLGeneralType type = cadUtils.GetTypesFromCADEntity(selectedId).Item2;
                switch (type) {
                    case SLGeneralType.AnyDevice: {
                        StructureCadModel selected = factoryCAD.CreateStructureCadModel(selectedId);
                        // The first matching test wins, so a type that is a pole is never also
                        // counted as equipment. Anything that passes no test goes to otherObjects.
                        if (objectTypeRepository.IsPole(selected.ObjectType)) {
                            LineSchemeItem lineSchemeItem = new LineSchemeItem { Pole = selected };
                            poles.Add(lineSchemeItem);
                        } else if (this.IsServiceLine(selected.ObjectType)) {
                            serviceLines.Add(selected);
                        } else if (this.IsGrounding(selected.ObjectType)) {
                            groundings.Add(selected);
                        } else if (this.IsStreetlight(selected.ObjectType)) {
                            streetlights.Add(selected);
                        } else if (this.IsSwitchingDevice(selected.ObjectType)) {
                            switchingDevices.Add(selected);
                        } else if (this.IsOvervoltageProtection(selected.ObjectType)) {
                            overvoltageProtections.Add(selected);
                        } else {
                            otherObjects.Add(selected);
                        }
                        break;
                    }
                    case SLGeneralType.CableLine: {
                        conductors.Add(factoryCAD.CreateConductorCadModel(selectedId));
                        {
                            // Start and end points are kept with the polyline id so the direction
                            // check below can compare conductor ends in pairs.
                            conductorsStartEndCoordinates.Add(PolylineUtils.GetPolylineStartEndCoordinates(selectedId));
                        }
                        break;
                    }
                }
            }

            // Both conductors and poles are required, because spans exist only where a pole lies
            // on a conductor.
            if (!conductors.Any()) {
                cadCommandLine.WriteMessage(Res_Strings.sc_NoConductorsSelected);
                return;
            }

            if (!poles.Any()) {
                cadCommandLine.WriteMessage(Res_Strings.sc_NoPolesSelected);
                return;
            }

            // Every ordered pair of different conductors is compared. If two share a start point
            // or an end point within precision, they run in opposite directions and the user is
            // asked once. Answering yes clears the flag, which stops both loops, so the question
            // never repeats.
            bool hasStartAndEndPolylinesSwapped = true;
            foreach (Tuple<ObjectId, Point3d, Point3d> first in conductorsStartEndCoordinates) {
                if (!hasStartAndEndPolylinesSwapped) {
                    break;
                }
                foreach (Tuple<ObjectId, Point3d, Point3d> second in conductorsStartEndCoordinates) {
                    if (first.Item1 == second.Item1)
                        continue;
                    bool hasStartAndStartCoincide = cadUtils.ConvertUnitsToMeters(first.Item2.DistanceTo(second.Item2)) < precision;
                    bool hasEndAndEndCoincide = cadUtils.ConvertUnitsToMeters(first.Item3.DistanceTo(second.Item3)) < precision;

                    if (!hasStartAndStartCoincide && !hasEndAndEndCoincide) {
                        continue;
                    }

                    // Declining ends the whole command before anything is drawn.
                    if (Confirm(Res_Strings.sc_PolylineOppositeDirectionWarning,
                        Res_Strings.Warning, yesNo: true)) {
                        hasStartAndEndPolylinesSwapped = false;
                        break;
                    } else {
                        // выходим из команды, все равно нумерация будет неверна
                        return;
                    }
                }
            }

            // Each pole collects every equipment item whose coordinates are within precision of
            // its insertion point. An item near two poles is attached to both.
            foreach (LineSchemeItem poleItem in poles) {
                Point3d polePoint = new Point3d(poleItem.Pole.X, poleItem.Pole.Y, poleItem.Pole.Z);
                
                foreach (StructureCadModel serviceLine in serviceLines) {
                    if (this.IsCloseEnough(polePoint, serviceLine)) {
                        poleItem.ServiceLines.Add(serviceLine);
                    }
                }

                foreach (StructureCadModel grounding in groundings) {
                    if (this.IsCloseEnough(polePoint, grounding)) {
                        poleItem.Groundings.Add(grounding);
                    }
                }

                foreach (StructureCadModel streetlight in streetlights) {
                    if (this.IsCloseEnough(polePoint, streetlight)) {
                        poleItem.Streetlights.Add(streetlight);
                    }
                }

                foreach (StructureCadModel switchingDevice in switchingDevices) {
                    if (this.IsCloseEnough(polePoint, switchingDevice)) {
                        poleItem.SwitchingDevices.Add(switchingDevice);
                    }
                }

                foreach (StructureCadModel overvoltageProtection in overvoltageProtections) {
                    if (this.IsCloseEnough(polePoint, overvoltageProtection)) {
                        poleItem.OvervoltageProtection.Add(overvoltageProtection);
                    }
                }
            }

            // Every conductor is tested against every pole. A pole belongs to a conductor only
            // when the closest point on the polyline, without extension, is within precision of
            // the pole.
            foreach (ConductorCadModel conductor in conductors) {
                foreach (LineSchemeItem poleItem in poles) {
                    using (Transaction tr = ed.Document.Database.TransactionManager.StartTransaction()) {
                        Polyline conductorPolyline = tr.GetObject(Converter.ToObjectId(conductor.Handle), OpenMode.ForRead) as Polyline;
                        Point3d polePoint = new Point3d(poleItem.Pole.X, poleItem.Pole.Y, poleItem.Pole.Z);

                        Point3d poleCoordinateOnPolyline = conductorPolyline.GetClosestPointTo(polePoint, false);
                        if (cadUtils.ConvertUnitsToMeters(poleCoordinateOnPolyline.DistanceTo(polePoint)) > precision) {
                            // The transaction only reads the polyline, so aborting it before
                            // moving to the next pole changes nothing in the drawing.
                            tr.Abort();
                            continue;
                        }

                        ConductorSchemeItem conductorItem = new ConductorSchemeItem { Conductor = conductor };

                        // If the projected point lies within precision of a vertex, it is replaced
                        // by that vertex so GetDistAtPoint measures to an exact vertex. When
                        // several vertices qualify, the one with the highest index wins.
                        for (int i = 0; i < conductorPolyline.NumberOfVertices; i++) {
                            Point3d vertex = conductorPolyline.GetPoint3dAt(i);
                            if (cadUtils.ConvertUnitsToMeters(vertex.DistanceTo(poleCoordinateOnPolyline)) <= precision) {
                                poleCoordinateOnPolyline = vertex;
                            }
                        }

                        // This distance along the polyline from its start point, still in drawing
                        // units, is the key used to order the poles along this conductor.
                        conductorItem.PoleFromStartPointOfThisLine = conductorPolyline.GetDistAtPoint(poleCoordinateOnPolyline);
                        poleItem.Conductors.Add(conductorItem);
                    }
                }
            }

            // Poles on each conductor are sorted by their distance from the polyline start. A pole
            // can appear in several conductors' lists, each with its own ConductorSchemeItem.
            foreach (ConductorCadModel conductor in conductors) {
                double conductorLength = PolylineUtils.GetPolylineLength(conductor.Handle);

                // берем опоры, с которыми этот провод связан
                List<LineSchemeItem> connectedPoles = poles
                    .Where(n => n.Conductors.Any(c => c.Conductor.Handle == conductor.Handle))
                    // сортируем по дистанции
                    .OrderBy(n => n.Conductors.First(c => c.Conductor.Handle == conductor.Handle).PoleFromStartPointOfThisLine)
                    .ToList();

                // Example: poles at distances 0, 40 and 95 on a polyline 120 long give spans of 40
                // and 55, and the last pole gets 120 − 95 = 25, each converted to meters.
                for (int i = 0; i < connectedPoles.Count; i++) {
                    LineSchemeItem poleItem = connectedPoles[i];
                    ConductorSchemeItem conductorItem = poleItem.Conductors.First(c => c.Conductor.Handle == conductor.Handle);

                    // The last pole on the conductor gets the remaining length to the polyline end
                    // as its span, and the direction towards that end, but no next pole.
                    if (i == connectedPoles.Count - 1) {
                        conductorItem.Span = cadUtils.ConvertUnitsToMeters(conductorLength - conductorItem.PoleFromStartPointOfThisLine);
                        conductorItem.NextPoleHandle = null;
                        Point2d pole = new Point2d(poleItem.Pole.X, poleItem.Pole.Y);
                        Point3d end = PolylineUtils.GetPolylineStartEndCoordinates(Converter.ToObjectId(conductor.Handle)).Item3;
                        // When the last pole sits exactly on the polyline end, the vector would be
                        // zero, so DirectionAngle is left unset.
                        if (pole != new Point2d(end.X, end.Y))
                            conductorItem.DirectionAngle = Converter.RadianToDegree(GetAngleFromX(pole, new Point2d(end.X, end.Y)));
                    } else {
                        // The next pole in sorted order is the neighbour along this conductor. Its
                        // handle is recorded so the scheme can link the two poles.
                        LineSchemeItem nextPoleItem = connectedPoles[i + 1];
                        ConductorSchemeItem nextPoleConductorItem =
                            nextPoleItem.Conductors.First(c => c.Conductor.Handle == conductor.Handle);

                        // The span is the difference of the two distances along the same polyline,
                        // not the straight-line gap between the poles, so bends in the conductor
                        // are included.
                        conductorItem.Span = cadUtils.ConvertUnitsToMeters(nextPoleConductorItem.PoleFromStartPointOfThisLine - conductorItem.PoleFromStartPointOfThisLine);
                        conductorItem.NextPoleHandle = nextPoleItem.Pole.Handle;

                        // правильный четырёхквадрантный арктангенс из первой до второй опоры
                        conductorItem.DirectionAngle = Converter.RadianToDegree(GetAngleFromX(
                            new Point2d(poleItem.Pole.X, poleItem.Pole.Y), new Point2d(nextPoleItem.Pole.X, nextPoleItem.Pole.Y)));
                    }
                }
            }

            // If no pole matched any conductor, the command stops. Otherwise the unmatched poles
            // are reported by count and removed; for example, 5 poles with 2 unmatched print 2 and
            // leave 3 to draw.
            int polesWithoutConductor = poles.Where(n => !n.Conductors.Any()).Count();
            if (polesWithoutConductor >= poles.Count) {
                cadCommandLine.WriteMessage(Res_Strings.sc_FailedToMap);
                return;
            }

            if (polesWithoutConductor > 0) {
                cadCommandLine.WriteMessage(string.Format(Res_Strings.sc_MapWarning, polesWithoutConductor));
                poles = poles.Where(n => n.Conductors.Any()).ToList();
            }

            // These preferences only switch span lengths and pole names on or off in the drawn
            // scheme.
            Preferences preferences = preferencesRepository.GetPreferences();

            bool printLength = preferences.SchemePrintSpanLengths;
            bool printName = preferences.SchemePrintPoleNames;

            double distance = 0;
            // The prompt offers 15 as its default. A null result means the user cancelled, and
            // nothing is drawn.
            double? promptDistance = PromptUtils.PromptDouble(Res_Strings.sc_DistancePrompt, 15);
            if (promptDistance == null) {
                return;
            }

            distance = promptDistance.Value;

            // The report receives the pruned poles, the entered distance and the two print
            // switches, along with the rounding settings held by this class.
            LineSchemeReport schemeDraw = new LineSchemeReport(cadUtils, rounding, roundingForSpans, preferencesRepository);
            schemeDraw.Draw(poles, distance, printLength, printName);
        }

        /// <summary>
        /// GetAngleTo gives an unsigned angle from 0 to π, and the sign of Y turns it into a signed
        /// angle measured counterclockwise from +X. Example: a vector (0, −3) gives π/2, which
        /// becomes −π/2, or −90° after conversion. A vector pointing along −X has Y = 0 and so
        /// returns −π.
        /// </summary>
        private static double GetAngleFromX(Point2d point0, Point2d point1) {
            Vector2d axis = point1 - point0;
            Vector2d xAxis = Vector2d.XAxis;
            double n1 = axis.GetAngleTo(xAxis);
            return axis.Y > 0 ? n1 : -n1;
        }


        /// <summary>
        /// Uses the plain 3D distance between the pole point and the item's stored coordinates,
        /// converted to meters. The boundary is inclusive, so an item exactly at precision still
        /// counts.
        /// </summary>
        private bool IsCloseEnough(Point3d basePoint, StructureCadModel cadObject) {
            Document cadApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (Transaction tr = cadApplication.Editor.Document.Database.TransactionManager.StartTransaction()) {
                Point3d entityCoordinate = new Point3d(cadObject.X, cadObject.Y, cadObject.Z);

                double distance = basePoint.DistanceTo(entityCoordinate);
                double realDistance = cadUtils.ConvertUnitsToMeters(distance);

                return realDistance <= precision;
            }
        }

        /// <summary>
        /// Service lines and streetlights need an exact type id, while grounding, switching and
        /// overvoltage tests below accept any id with the given prefix, so whole families of
        /// variants share one test.
        /// </summary>
        private bool IsServiceLine(string objectTypeId) {
            return objectTypeId == "bransch";
        }

        private bool IsGrounding(string objectTypeId) {
            return objectTypeId.StartsWith("ground");
        }

        private bool IsStreetlight(string objectTypeId) {
            return objectTypeId == "streetlight";
        }

        private bool IsSwitchingDevice(string objectTypeId) {
            return objectTypeId.StartsWith("switchingDevice");
        }

        private bool IsOvervoltageProtection(string objectTypeId) {
            return objectTypeId.StartsWith("overvoltageProtection");
        }

        /// <summary>
        /// UsePickSet lets objects selected before the command reach SelectImplied inside
        /// ListOfCables.
        /// </summary>
        [CommandMethod("ESMT_LIST_OF_CABLES", CommandFlags.UsePickSet)]
        public void ListOfCablesCommand() {
            WrapMethod(ListOfCables);
        }

        /// <summary>
        /// Only lightweight polylines are offered at the prompt, and of those only entities whose
        /// general type is CableLine become rows. If none qualify, the command ends without a
        /// message.
        /// </summary>
        private void ListOfCables() {
            List<ConductorCadModel> conductors = new List<ConductorCadModel>();

            Document cadApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = cadApplication.Editor;

            PromptSelectionResult selection = ed.SelectImplied();
            if (selection.Status != PromptStatus.OK) {
                TypedValue[] typedValue = new TypedValue[] {
                    new TypedValue((int)DxfCode.Start, "LWPOLYLINE")
                };
                SelectionFilter filter = new SelectionFilter(typedValue);
                selection = ed.GetSelection(filter);
            }

            if (selection.Status != PromptStatus.OK) {
                return;
            }

            List<ObjectId> selectedIds = cadUtils.FilterLockedObjects(selection.Value.GetObjectIds().ToList());
            if (!selectedIds.Any()) {
                cadCommandLine.WriteMessage(Res_Strings.ed_NoObjectsSelected);
                return;
            }

            foreach (ObjectId selectedId in selectedIds) {
                SLGeneralType type = cadUtils.GetTypesFromCADEntity(selectedId).Item2;
                switch (type) {
                    case SLGeneralType.CableLine: {
                        ConductorCadModel conductor = factoryCAD.CreateConductorCadModel(selectedId);
                        conductors.Add(conductor);
                        break;
                    }
                }
            }

            if (conductors.Any()) {
                ListOfCablesReport report = new ListOfCablesReport();
                report.Draw(CreateListOfCables(conductors));
            }
        }

        /// <summary>
        /// Builds a table of nine string columns, one row per conductor. The last three columns are
        /// always left empty.
        /// </summary>
        private DataTable CreateListOfCables(List<ConductorCadModel> conductors) {
            DataColumn[] columns = {
                new DataColumn("number", Type.GetType("System.String")),
                new DataColumn("col1", Type.GetType("System.String")),
                new DataColumn("col2", Type.GetType("System.String")),
                new DataColumn("name1", Type.GetType("System.String")),
                new DataColumn("name2", Type.GetType("System.String")),
                new DataColumn("length", Type.GetType("System.String")),
                new DataColumn("col6", Type.GetType("System.String")),
                new DataColumn("col7", Type.GetType("System.String")),
                new DataColumn("col8", Type.GetType("System.String"))
            };


            DataTable table = new DataTable("Кабельный журнал");

            foreach (var column in columns) {
                table.Columns.Add(column);
            }

            // LINQ OrderBy is stable, so the second sort by Number decides the order and the Name
            // sort only breaks ties between equal numbers. Grouping by ObjectType then keeps that
            // order inside each group.
            IEnumerable<IGrouping<string, ConductorCadModel>> groupConductors = conductors
                .OrderBy(n => n.Name, new NaturalComparator())
                .OrderBy(n => n.Number, new NaturalComparator())
                .GroupBy(n => n.ObjectType);

            ConductorSpecificator conductorSpecificator = new ConductorSpecificator(rounding, preferencesRepository);

            foreach (IGrouping<string, ConductorCadModel> group in groupConductors) {
                foreach (ConductorCadModel conductor in group) {
                    // The name is split at its first space into mark and section; for example, "AB
                    // 4x25" gives "AB" and "4x25". A name with no space keeps the whole name as
                    // the mark and leaves the section empty.
                    int spaceIndex = conductor.Name.IndexOf(' ');
                    string marka;
                    string section;

                    // The length comes from ConductorSpecificator, which is built with this
                    // class's rounding settings. It is turned to text with the current culture's
                    // format.
                    string lengthText = conductorSpecificator.CalcConductorLength(conductor).ToString();

                    if (spaceIndex == -1) {
                        marka = conductor.Name;
                        section = string.Empty;
                    } else {
                        marka = conductor.Name.Remove(spaceIndex);
                        section = conductor.Name.Substring(spaceIndex + 1);
                    }

                    // A multiplier other than 1 wraps the section; for example, multiplier 2 and
                    // section "4x25" give "2x(4x25)". An empty section gives "2x()".
                    if (conductor.Multiplier != 1) {
                        section = $"{conductor.Multiplier}x({section})";
                    }

                    table.Rows.Add(conductor.Number, conductor.Start, conductor.End, marka, section, lengthText, "", "", "");
                }
            }

            return table;
        }

        /// <summary>
        /// Same selection as ESMT_LIST_OF_CABLES, but the result is saved as a workbook instead of
        /// drawn.
        /// </summary>
        [CommandMethod("ESMT_LIST_OF_CABLES_2", CommandFlags.UsePickSet)]
        public void ListOfCablesCommand2() {
            WrapMethod(ListOfCables2);
        }

        private void ListOfCables2() {
            List<ConductorCadModel> conductors = new List<ConductorCadModel>();

            Document cadApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = cadApplication.Editor;

            PromptSelectionResult selection = ed.SelectImplied();
            if (selection.Status != PromptStatus.OK) {
                TypedValue[] typedValue = new TypedValue[] {
                    new TypedValue((int)DxfCode.Start, "LWPOLYLINE")
                };
                SelectionFilter filter = new SelectionFilter(typedValue);
                selection = ed.GetSelection(filter);
            }

            if (selection.Status != PromptStatus.OK) {
                return;
            }

            List<ObjectId> selectedIds = cadUtils.FilterLockedObjects(selection.Value.GetObjectIds().ToList());
            if (!selectedIds.Any()) {
                cadCommandLine.WriteMessage(Res_Strings.ed_NoObjectsSelected);
                return;
            }

            foreach (ObjectId selectedId in selectedIds) {
                SLGeneralType type = cadUtils.GetTypesFromCADEntity(selectedId).Item2;
                switch (type) {
                    case SLGeneralType.CableLine: {
                        ConductorCadModel conductor = factoryCAD.CreateConductorCadModel(selectedId);
                        conductors.Add(conductor);
                        break;
                    }
                }
            }

            // When no cable polylines were selected, no dialog opens and nothing is written.
            if (conductors.Any()) {

                // Создаём таблицу для переноса в MS Excel
                DataTable report = CreateListOfCables2(conductors);
                SaveListOfCables(report);
            }
        }

        /// <summary>
        /// Asks for the workbook and writes the list there. It stands apart from the command, as
        /// Confirm does, so that the selection runs even where the dialog's WPF types can't load.
        /// </summary>
        private void SaveListOfCables(DataTable report) {
            // The dialog opens in the folder returned for the active drawing and proposes a fixed
            // workbook name.
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog {
                Filter = "Excel (*.xlsx)|*.xlsx",
                FileName = "Кабельный журнал.xlsx",
                InitialDirectory = cadFacade.GetActiveDrawingDirectory()
            };

            // Открываем диалог на выбранный файл
            if (dlg.ShowDialog() == true) {
                // Попытка перезаписать файл, который открыт в Excel
                if (System.IO.File.Exists(dlg.FileName) && !IOHelper.CanWrite(dlg.FileName)) {
                    // Writability is checked only for a file that already exists. A new path goes
                    // straight to export, so a failure there is caught below instead.
                    MessageBox.Show(Res_Strings.fileAccessDenied, Res_Strings.Export, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                // The path is read once the dialog closes with OK and is used both for writing and
                // for opening the file.
                string filePath = dlg.FileName;

                // Экспортируем таблицу в Excel файл по указанному пути
                ExportToExcel export = new ExportToExcel();
                try {
                    export.DataTableToExcel(filePath, report);
                    // Открываем Excel с выгруженным файлом
                    IOHelper.OpenFileInDefaultApp(filePath);
                } catch (System.Exception e) {
                    // Any failure in export or in opening the file is shown to the user with its
                    // message and not rethrown, so the command returns normally.
                    MessageBox.Show(e.Message, Res_Strings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

        }
    }
}
