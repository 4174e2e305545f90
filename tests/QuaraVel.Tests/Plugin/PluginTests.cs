/*
 * Runs the add-in's drawing commands through the shared AddIn fixture and checks the entities,
 * tables, workbook and extension data they leave behind. Each test builds poles, conductors or
 * polylines on the new drawing the constructor opens. It then calls Run with the command name and
 * the prompt answers in order, and reads back the entities of one type. Where a command reaches a
 * WPF dialog, the output carries the assembly load error and the test calls the code behind the
 * dialog itself. AnswerDialogs instead gives a handler for the dialog's view model, so the command
 * runs to its end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using ClosedXML.Excel;
using Dapper;
using Ninject;
using QuaraVel.Application.Plugin;
using QuaraVel.Application.UserInterface;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Entities.Mapping;
using QuaraVel.Infrastructure.DataAccess;
using QuaraVel.Infrastructure.FileIO;
using Xunit;

namespace QuaraVel.Tests.Plugin
{
    /// <summary>
    /// The commands run from the host on a new drawing. WPF can't load here: a command that reaches a dialog or
    /// message box reports that through WrapMethod, and the test then runs what follows it.
    /// </summary>
    [Collection("AddIn")]
    public class PluginTests
    {
        private readonly AddIn addIn;
        /// <summary>
        /// Each test starts on a new drawing, so Entities&lt;T&gt; returns only what that test
        /// drew; the AddIn instance itself comes to every test in the collection, so settings
        /// changed through Prefs stay changed for later tests.
        /// </summary>
        public PluginTests(AddIn addIn) { this.addIn = addIn; addIn.NewDrawing(); }

        /// <summary>
        /// Keeps X and Y with at most two decimals and drops Z and trailing zeros, so 60.0 gives
        /// "60" and 100.5 gives "100.5"; the assertions compare these strings instead of doubles.
        /// </summary>
        private static string[] Xy(IEnumerable<Point3d> points) => points.Select(p => $"{p.X:0.##},{p.Y:0.##}").ToArray();

        [Fact]
        public void InitializeExtractsTheMainDbMigratesTheUserDbAndPrintsTheProduct()
        {
            // Started holds the text printed at startup: the product line must be in it and the
            // Program Files folder must not.
            Assert.Contains("QuaraVel v.1.0.0.0 for AutoCAD", addIn.Started);
            Assert.DoesNotContain("Program Files", addIn.Started);
            Assert.True(File.Exists(Path.Combine(Path.GetTempPath(), "maindatabase")));
            using var user = addIn.Kernel.Get<UserDbProvider>().NewConnection();
            Assert.Equal(1L, user.ExecuteScalar<long>("SELECT count(*) FROM pragma_table_info('Parts') WHERE name = 'UseInLop'"));
        }

        [Fact]
        public void MultileaderShowsAPolesCoordinatesOrItsBillOfMaterials()
        {
            var pole = addIn.Pole("P10X1", 100.5, 200.25, "7");
            // Each Run answers the prompts with the pole, the content choice and the leader's
            // landing point.
            addIn.Run("ESMT_MYMLEADER", pole, "Coordinates", "150,250");
            addIn.Run("ESMT_MYMLEADER", pole, "BOM", "150,180");

            var leaders = addIn.Entities<MLeader>();
            // The two values passed to Pole come back in reverse order, labelled X then Y, each
            // with two decimals, so 100.5 prints as 100.50.
            Assert.Equal("X=200.25\nY=100.50", leaders[0].MText.Contents);
            // One line per part of the P10X1 bill, with quantity and unit, joined by
            // Environment.NewLine where the coordinates used \n.
            Assert.Equal(string.Join(Environment.NewLine, "BOLT-M16 - 4 шт.", "CA-10 - 2 шт.", "PI-20 - 3 шт.", "SP-10.5 - 1 шт."), leaders[1].MText.Contents);
        }

        [Fact]
        public void DimensionsJoinThePolesAlongTheStraightRun()
        {
            var route = addIn.Polyline(0, 0, 200, 0);
            addIn.Pole("P10X1", 0, 0, "1");
            addIn.Pole("P10X1", 60, 0, "2");
            addIn.Pole("P10X1", 100, 0.1, "3");
            addIn.Pole("GR-1", 150, 0, "G");   // on the line, but no pole
            addIn.Pole("P10X1", 50, 30, "4");  // a pole off the line

            // The polyline is picked by handle with a point at 10,0; the second answer places the
            // dimension line.
            addIn.Run("ESMT_DRAW_DIMENSIONS", route + " 10,0", "50,-10");

            var dims = addIn.Entities<AlignedDimension>();
            // Two dimensions result, 0 to 60 and 60 to 100. The pole 0.1 off the line still counts
            // and is measured at 100,0, while the grounding block and the pole 30 off the line are
            // skipped.
            Assert.Equal(new[] { "0,0", "60,0", "60,0", "100,0" }, Xy(dims.SelectMany(d => new[] { d.XLine1Point, d.XLine2Point })));
        }

        [Fact]
        public void LineSchemeDrawsThePolesAlongTheirConductorAndItsTable()
        {
            // Turning both on makes the scheme print span lengths and pole names, which the MText
            // checks below rely on.
            addIn.Prefs(p => { p.SchemePrintSpanLengths = true; p.SchemePrintPoleNames = true; });
            var first = addIn.Pole("P10X1", 100, 0, "1");
            var second = addIn.Pole("P10X1", 50, 0, "2");
            // The value starts with an MText width code; only the text after it, P 10, appears in
            // the pole's label.
            addIn.Attribute(first, "SL_NAME", @"\W0.8;P 10");
            var line = addIn.Conductor("AAAC-50", "L1", 100, 0, -20, 0);  // drawn leftwards, on past the second pole

            // Poles and conductor are selected by handle, the empty answer takes the prompt's
            // default, then come the scheme's and the table's insertion points.
            addIn.Run("ESMT_LINE_SCHEME", $"{first} {second} {line}", "", "0,0", "0,-50");
            // Reset at once, because the fixture is shared and later tests would otherwise draw
            // with names and lengths printed.
            addIn.Prefs(p => { p.SchemePrintSpanLengths = false; p.SchemePrintPoleNames = false; });

            // One grid step of 20 (span lengths printed) to the left per span, the last pole's stub too.
            Assert.Equal(new[] { "0,0", "-20,0" }, Xy(addIn.Entities<BlockReference>().Where(b => b.Name == "Sc_Pole").Select(b => b.Position)));
            // Two lines: the span between the poles and the stub past the last pole, each one grid
            // step long.
            Assert.Equal(new[] { "0,0", "-20,0", "-20,0", "-40,0" }, Xy(addIn.Entities<Line>().SelectMany(l => new[] { l.StartPoint, l.EndPoint })));
            var texts = addIn.Entities<MText>().Select(t => t.Contents).ToList();
            // The first pole's label is its number over its SL_NAME, with the width code removed.
            Assert.Contains("1\nP 10", texts);
            // 50 is the span from x=100 to x=50; the 70 below equals the conductor's run beyond
            // the second pole, from 50 to -20.
            Assert.Contains("50", texts);
            Assert.Contains("70", texts);
            var table = addIn.Entities<Table>().Single();
            // Row 1 holds the conductor's designation, its type and the poles it passes, in scheme
            // order.
            Assert.Equal(new[] { "L1", "AAAC-50", "1, 2" }, Enumerable.Range(0, 3).Select(c => table.Cells[1, c].TextString));
        }

        [Fact]
        public void CableListIsDrawnAsATableOrderedByNumberThenName()
        {
            var cables = new[]
            {
                addIn.Conductor("ACSR-70/11", "1", 0, 0, 100, 0),
                addIn.Conductor("AAAC-50", "2", 0, 10, 50, 10),
                addIn.Conductor("AAAC-50", "1", 0, 20, 120.5, 20),
            };
            // The cables go in as one space-separated handle list; 0,-20 places the table.
            addIn.Run("ESMT_LIST_OF_CABLES", string.Join(" ", cables), "0,-20");

            var table = addIn.Entities<Table>().Single();
            // The first three rows are skipped and each remaining row is joined over its six
            // columns.
            var rows = Enumerable.Range(3, table.Rows.Count - 3).Select(r => string.Join(";", Enumerable.Range(0, 6).Select(c => table.Cells[r, c].TextString)));
            // Rows are sorted by designation, then type. Length is not the drawn one: each value
            // is about 3.15 times it, to whole metres (50 gives 157.5, shown as 158; 100 gives
            // 315).
            Assert.Equal(new[] { "1;;;AAAC-50;3x();380", "1;;;ACSR-70/11;3x();315", "2;;;AAAC-50;3x();158" }, rows);
        }

        [Fact]
        public void CableListGoesToAWorkbookAfterTheSaveDialog()
        {
            var cables = new[] { addIn.Conductor("AAAC-50", "2", 0, 10, 50, 10), addIn.Conductor("ABC-4x70", "1", 0, 0, 100, 0) };
            var output = addIn.Run("ESMT_LIST_OF_CABLES_2", string.Join(" ", cables));
            Assert.Contains("2 found", output);
            // The save dialog cannot load, so the command stops after counting the selection.
            Assert.Contains("Error: Could not load file or assembly 'PresentationFramework", output);

            // What follows the dialog, from the selected cables to the written workbook.
            var factory = addIn.Kernel.Get<FactoryCAD>();
            // Builds the conductor models from the handles and passes them to the method behind
            // the dialog, which returns the table to export.
            var table = addIn.Commands.CreateListOfCables2(cables.Select(h => factory.CreateConductorCadModel(Converter.ToObjectId(h))).ToList());
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            new ExportToExcel().DataTableToExcel(file, table);
            using var book = new XLWorkbook(file);
            var sheet = book.Worksheets.Single();
            Assert.Equal(new[] { "Designation", "Start", "End", "Type", "Cores", "Length, m" }, sheet.Row(1).Cells(1, 6).Select(c => c.GetString()));
            // Columns 1, 4 and 6 of the first data row: designation "1" sorts first, and its
            // 100-unit cable gives 105.
            Assert.Equal(new[] { "1", "ABC-4x70", "105" }, new[] { 1, 4, 6 }.Select(c => sheet.Cell(2, c).GetString()));
            // One header row plus one row per cable.
            Assert.Equal(3, sheet.LastRowUsed().RowNumber());
            File.Delete(file);
        }

        [Fact]
        public void ImportUserDatabaseReachesItsFileDialog()
        {
            // What follows the dialog, the library going into the user DB, is DataAccessTests' import.
            var output = addIn.Run("ESMT_IMPORT_USER_DATABASE");
            // Only reaching the dialog is checked here.
            Assert.Contains("Error: Could not load file or assembly 'PresentationFramework", output);
        }

        [Fact]
        public void DeleteDataAsksBeforeRemovingThenTheSelectedObjectsLoseTheirData()
        {
            var pole = addIn.Pole("P10X1", 0, 0, "1");
            var cable = addIn.Conductor("AAAC-50", "1", 0, 0, 50, 0);
            var plain = addIn.Polyline(0, 5, 50, 5);
            var output = addIn.Run("ESMT_DELETE_DATA", $"{pole} {cable} {plain}");

            // The plain polyline, though it carries no data, is counted among the three found.
            Assert.Contains("3 found", output);
            Assert.Contains("Error: Could not load file or assembly 'PresentationFramework", output);
            // The pole keeps its data because the confirmation box could not be shown.
            Assert.NotNull(addIn.Xml(pole));

            // What follows the confirmation.
            Assert.Equal(new[] { true, true, false }, new[] { pole, cable, plain }.Select(h => ExtDictUtils.DeleteXMLFromCADEntity(Converter.ToObjectId(h))));
            // DeleteXMLFromCADEntity returns true for the pole and cable, which had data, and
            // false for the plain polyline; afterwards both Xml reads give null.
            Assert.Null(addIn.Xml(pole));
            Assert.Null(addIn.Xml(cable));
        }

        [Fact]
        public void MatchPropertiesCopiesATemplatePolesDataToTheSelectedBlocks()
        {
            // AnswerDialogs records each view model shown; the empty handler leaves every choice
            // at its default.
            var shown = addIn.AnswerDialogs(vm => { });
            var template = addIn.Pole("P10X1", 0, 0, "1", "Template");
            var target = addIn.Pole("P04-1", 50, 0, "2", "Target");

            // The template is picked first, then the block that receives its data.
            addIn.Run("ESMT_COPYXDATA", template, target);

            Assert.IsType<MatchPropsVM>(shown.Single());
            var xml = addIn.Xml(target);
            // Type, name and bill come from the template, while the number stays the target's own.
            Assert.Equal(("pole10", "Template", "2"), (xml.Attribute("type").Value, xml.Attribute("name").Value, xml.Attribute("number").Value));
            // The same four parts as the P10X1 bill in the leader test.
            Assert.Equal(new[] { "BOLT-M16", "CA-10", "PI-20", "SP-10.5" }, xml.Descendants("Item").Select(i => i.Attribute("name").Value));
        }

        [Fact]
        public void CrossingDrawsTheProfileOfTheDialogsCrossing()
        {
            // The handler presses OK, so the command goes on to draw with the dialog's values.
            var shown = addIn.AnswerDialogs(vm => ((CrossingViewModel)vm).OkCommand.Execute(null));

            // Answers: first pole, second pole, the crossed object's point, then the profile's
            // insertion point.
            addIn.Run("ESMT_CROSSING", "0,0", "100,0", "40,5", "0,-100");

            var crossing = ((CrossingViewModel)shown.Single()).Crossing;
            // Span is the 100 between the picked poles; 40 is the object's position along the
            // span, not its straight-line distance of about 40.3 from the first pole.
            Assert.Equal((100, 40), (crossing.Span, crossing.Object_DistanceToPole1));
            // The dialog's inputs are kept in crossing.xml in the resources folder.
            Assert.True(File.Exists(Path.Combine(addIn.Resources, "crossing.xml")));
            var profile = addIn.Entities<BlockReference>().Single();
            Assert.StartsWith("LEP_cross_", profile.Name);
            // The profile is a single block reference, inserted at the last point picked.
            Assert.Equal("0,-100", Xy(new[] { profile.Position }).Single());
        }
    }
}
