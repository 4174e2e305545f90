/*
 * Drives the dialog view models through their commands and properties without showing any window.
 * Result subscribes to CloseRequested before a command runs and returns a reader for the last
 * DialogResult raised, so null means no close was requested. Tests cover the crossing dialog's
 * saved inputs, the match-properties check boxes and the user parts editor saving into the test
 * database.
 */
using System;
using System.IO;
using System.Linq;
using QuaraVel.Application.UserInterface;
using QuaraVel.Core.Entities;
using QuaraVel.Infrastructure.DataAccess.MainDbRepos;
using QuaraVel.Tests.DataAccess;
using Xunit;
using UserDB = QuaraVel.Core.Entities.Models.UserDB;

namespace QuaraVel.Tests.UserInterface
{
    /// <summary>The dialogs' view models as the commands use them, under plain .NET.</summary>
    public class UserInterfaceTests
    {
        /// <summary>
        /// Has to be called before the command runs, since closes raised earlier are not seen.
        /// </summary>
        static Func<bool?> Result(IDialogRequestClose vm)
        {
            bool? result = null;
            vm.CloseRequested += (s, e) => result = e.DialogResult;
            return () => result;
        }

        [Fact]
        public void CrossingDialogComputesFromTypedValuesAndKeepsThemInCrossingXml()
        {
            // A unique file per run, deleted in finally.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                // No file yet: the model's defaults with the span and distance measured (ESMT_CROSSING).
                var vm = new CrossingViewModel(100, 50, file);
                // Inputs typed into the dialog, which OK should save.
                vm.Crossing.Wire_SagMid = 2;
                vm.Crossing.Object_Z = 2;
                var result = Result(vm);
                vm.OkCommand.Execute(null);
                Assert.True(result());

                // Next time the typed inputs come back, with the new span and distance.
                var next = new CrossingViewModel(80, 20, file).Crossing;
                // Typed values return from the file while span and distance come from the new
                // constructor's arguments.
                Assert.Equal((2.0, 2.0, 80.0, 20.0), (next.Wire_SagMid, next.Object_Z, next.Span, next.Object_DistanceToPole1));
                // Clearance and sag are recomputed from these inputs as the model loads.
                Assert.Equal((4.3, 1.5), (next.Clearance, next.Wire_Sag));

                File.WriteAllText(file, "not xml");
                // An unreadable file gives the model's defaults again: 1.2, not the saved 2.
                Assert.Equal(1.2, new CrossingViewModel(80, 20, file).Crossing.Wire_SagMid);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void MatchPropertiesDialogsCarryTheChosenFlags()
        {
            // Setting AllChecked to true turns on every copy flag.
            var vm = new MatchPropsVM(new StructureCadModel(), "poles") { AllChecked = true };
            Assert.True(vm.CopyHeadingUserValue && vm.CopyBlock && vm.CopyLayer);
            vm.CopyHeadingUserValue = false;
            // With the flags mixed, AllChecked reads null.
            Assert.Null(vm.AllChecked);
            vm.CopyBlock = false;
            // Clearing CopyBlock clears CopyLayer with it.
            Assert.False(vm.CopyLayer);
            vm.AllChecked = false;
            // AllChecked false clears the remaining flags, the object-type and BOM ones too.
            Assert.False(vm.CopyObjectType || vm.CopyBOM || vm.MergeBOM);
            var result = Result(vm);
            vm.OkCommand.Execute(null);
            Assert.True(result());

            // The conductor/trench dialog: the "all" box drives the display flags only.
            var poly = new MatchPropsPolyVM("cables", "red", "0.25", "Continuous") { CopyHeadingUserValue = true, AllChecked = false };
            // AllChecked false leaves CopyHeadingUserValue as set and clears the number, layer and
            // line-type flags.
            Assert.Equal((false, true, false, false), (poly.CopyNumber, poly.CopyHeadingUserValue, poly.CopyLayer, poly.CopyLineType));
            Assert.False(poly.AllChecked);
        }

        [Fact]
        public void UserPartsEditorLoadsAddsEditsAndSavesTheUserDatabase()
        {
            using var db = new Db();
            // A user part that no catalogue part shares its Id with, so it overrides nothing.
            db.UserParts.Insert(new[] { new UserDB.Part { Id = "MY-1", LongName = "My bracket", Unit = "pcs", HeadingId = 4, UseInLop = true } });
            var info = new TableInfoHelper(db.Prefs);
            var vm = new UserPartsViewModel(db.Prefs, new UnitRepository(db.Main, info), new HeadingRepository(db.Main, info), db.Parts,
                new PartRepository(db.Main, info), db.UserParts, new SupplierRepository(db.Main, info), db.Mapper);
            Assert.Equal(("MY-1", "My bracket", false), (vm.Parts.Single().Id, vm.Parts.Single().LongName, vm.Parts.Single().OverridesDBPart));
            // Headings is looked up by heading id, here 4.
            Assert.Equal((true, "Line hardware", true), (vm.Units.Contains("шт."), vm.Headings[4], vm.Suppliers.Contains("Earthwell")));

            // From the catalogue: the part with its unit, supplier and heading names; once only.
            vm.CatalogueSearch = "cp105";
            // The second add of the same catalogue part does not duplicate it, as Single below
            // confirms.
            vm.AddFromCatalogueCommand.Execute(vm.CatalogueParts.Single());
            vm.AddFromCatalogueCommand.Execute(vm.CatalogueParts.Single());
            var pole = vm.Parts.Single(p => p.Id == "SP-10.5");
            Assert.Equal(("Concrete pole 10.5 m", "шт.", "Northpole Concrete", 1, true), (pole.LongName, pole.Unit, pole.Supplier, pole.Id_default_heading, pole.OverridesDBPart));
            // Message is set to report the added part.
            Assert.NotEmpty(vm.Message);

            // A new part must get a type of its own before anything is saved.
            vm.AddCommand.Execute(null);
            // Saving with the new part's id unset is refused with a message.
            vm.OkCommand.Execute(null);
            Assert.NotEmpty(vm.Message);
            vm.SelectedPart.ID_element = "MY-1";
            // An id already in the list is refused as well.
            vm.OkCommand.Execute(null);
            Assert.NotEmpty(vm.Message);
            vm.SelectedPart.ID_element = "MY-2";
            vm.SelectedPart.Weight = 2;
            vm.Parts[0].LongName = "Edited";
            var result = Result(vm);
            vm.OkCommand.Execute(null);
            Assert.True(result());

            var saved = db.UserParts.GetAll().OrderBy(p => p.Id).Select(p => (p.Id, p.LongName, p.Unit, p.Weight, p.HeadingId));
            // MY-2 was never given a name and has heading 0; SP-10.5 keeps the catalogue's weight,
            // 1150, and heading 1.
            Assert.Equal(new[] { ("MY-1", "Edited", "pcs", 0d, 4), ("MY-2", (string)null, "pcs", 2d, 0), ("SP-10.5", "Concrete pole 10.5 m", "шт.", 1150d, 1) }, saved);
            // UseInLop, which the editor was not asked to change, survives the save.
            Assert.True(db.UserParts.Get("MY-1").UseInLop);
        }
    }
}
