/*
 * Drives the palette's view models and CadObserver as the add-in's Ninject kernel builds them,
 * using the AddIn fixture shared through the "AddIn" collection. Prompts are answered from lines
 * set on Editor.Input: points as "x,y", keywords such as Arc and Undo, and an empty line to
 * finish.
 */
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Ninject;
using QuaraVel.Application.Plugin;
using QuaraVel.Application.UserInterface;
using QuaraVel.Core.Entities;
using QuaraVel.Tests.Plugin;
using Xunit;

namespace QuaraVel.Tests.Palette
{
    /// <summary>The palette's view models and CadObserver, made by the add-in's kernel, on the stand-in.</summary>
    [Collection("AddIn")]
    public class PaletteTests
    {
        private readonly AddIn addIn;
        /// <summary>
        /// xUnit creates this class for each test, so every test starts on a new empty drawing and
        /// entity counts begin at zero.
        /// </summary>
        public PaletteTests(AddIn addIn) { this.addIn = addIn; addIn.NewDrawing(); }

        [Fact]
        public void TheAssembliesTabPlacesThePickedStructureWithItsData()
        {
            var tab = addIn.Kernel.Get<SelectStructureViewModel>();
            tab.StructureName = "P10X1";
            Editor.Input = new StringReader("30,40\n50,60\n");
            tab.InsertStructure.Execute(string.Empty);
            // Leaving the palette again inserts nothing more: the structure picked is placed once.
            tab.InsertStructure.Execute(string.Empty);

            // Only the first typed point is used, so one block is placed at 30,40.
            var pole = Assert.Single(addIn.Entities<BlockReference>());
            Assert.Equal(new Point3d(30, 40, 0), pole.Position);
            // The data saved on the block carries the picked structure's name.
            Assert.Equal("P10X1", addIn.Xml(pole.Handle.ToString()).Attribute("name").Value);
        }

        [Fact]
        public void TheCablesTabDrawsThePickedConductorThroughTypedPoints()
        {
            var tab = addIn.Kernel.Get<SelectLinearObjectViewModel>();
            // The first conductor leaf in the first nested folder; its name is checked below.
            var conductor = tab.Items[0].Items[0].Items.OfType<ConductorLeaf>().First().Name;
            // Arc mode picked after the start point, then undone back to it: the start point is picked again.
            Editor.Input = new StringReader("0,0\nArc\nUndo\n10,0\n100,0\n100,50\n\n");
            tab.InsertConductor.Execute(conductor);

            var line = Assert.Single(addIn.Entities<Polyline>());
            // The undone start point 0,0 leaves 10,0, 100,0 and 100,50, which gives three
            // vertices. The empty line ends the command.
            Assert.Equal(3, line.NumberOfVertices);
            var xml = addIn.Xml(line.Handle.ToString());
            Assert.Equal("AAAC-50", conductor);
            Assert.Equal(("Conductor", conductor), (xml.Name.LocalName, xml.Element("Name").Value));
        }

        [Fact]
        public void SelectingAPoleMakesTheObserverReportItsModel()
        {
            var observer = addIn.Kernel.Get<CadObserver>();
            StructureCadModel selected = null;
            observer.StructureSelected += s => selected = s;
            var pole = addIn.Pole("P10X1", 5, 5, "12");
            // Notification is switched on only around this selection, so the handler sees just the
            // pole placed here, with number "12".
            observer.NotifySubscribers = true;
            addIn.Doc.Editor.SetImpliedSelection(new[] { Converter.ToObjectId(pole) });
            observer.NotifySubscribers = false;

            Assert.Equal((pole, "P10X1", "12"), (selected.Handle, selected.Name, selected.Number));
        }
    }
}
