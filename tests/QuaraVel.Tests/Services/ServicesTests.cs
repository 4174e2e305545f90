/*
 * Checks the bill-of-materials generator, the rounding modes and the conductor length calculations
 * against the test database and in-memory preferences. Prefs holds a Preferences object that each
 * test sets up, and Luprec1 answers every ICadFacade call with 1, so the drawing precision it
 * reports is 1.
 */
using System;
using System.Linq;
using System.Reflection;
using QuaraVel.Application.Services;
using QuaraVel.Core.Entities;
using QuaraVel.Infrastructure.DataAccess.MainDbRepos;
using QuaraVel.Tests.DataAccess;
using Xunit;

namespace QuaraVel.Tests.Services
{
    public class ServicesTests
    {
        sealed class Prefs : IPreferencesRepository
        {
            public Preferences P = new Preferences();
            public Preferences GetPreferences() => P;
            /// <summary>
            /// Replaces the held object, so GetPreferences returns whatever was saved last.
            /// </summary>
            public void SavePreferences(Preferences preferences) => P = preferences;
        }

        /// <summary>A drawing whose LUPREC is 1.</summary>
        public class Luprec1 : DispatchProxy { protected override object Invoke(MethodInfo m, object[] a) => 1; }

        /// <summary>
        /// Wires the generator from the Db fixture's repositories, with the three rounding objects
        /// over the same preferences; Rounding gets no CAD facade here.
        /// </summary>
        static BomReportGenerator Bom(Db db)
        {
            var info = new TableInfoHelper(db.Prefs);
            return new BomReportGenerator(db.Types, new HeadingRepository(db.Main, info), db.Parts, db.Prefs, new PricelistRepository(db.Main, info),
                new PartsPricesRepository(db.Main), new Rounding(db.Prefs, null), new RoundingForParts(db.Prefs));
        }

        [Fact]
        public void BillOfMaterialsGroupsPartsUnderHeadingsWithPrices()
        {
            using var db = new Db();
            // One bill is built over a pole, a grounding and another pole structure taken by id
            // from the test database.
            var objects = new[] { "P10_1", "GR-1", "P10X1" }.Select(id => (IQuaraVelCadObject)db.Structures.GetStructureCadModel(id)).ToList();
            var rows = Bom(db).CreateBillOfMaterials(objects, true);
            // A part of the object type's own heading comes straight under it; the others under a second-level heading.
            Assert.Equal(new[] {
                ("1", RowStyle.Header, "Poles", 0d, 0m), ("1.1", RowStyle.Leaf, "Concrete pole 10.5 m", 2, 420),
                ("1.2", RowStyle.Group, "Insulators", 0, 0), ("1.2.1", RowStyle.Leaf, "Pin insulator 20 kV", 6, 11.8m),
                ("1.3", RowStyle.Group, "Line hardware", 0, 0), ("1.3.1", RowStyle.Leaf, "Hex bolt M16x300 with nut", 6, 2.35m),
                ("1.3.2", RowStyle.Leaf, "Steel crossarm for 10 kV line", 3, 54.5m),
                ("2", RowStyle.Header, "Grounding", 0, 0), ("2.1", RowStyle.Leaf, "Grounding rod 1.5 m, copper-bonded", 2, 21),
                ("2.2", RowStyle.Leaf, "Grounding strip 40x4 mm", 3.5, 3.1m) },
                rows.Select(r => (r.Number, r.Style, r.LongName, r.Quantity, r.Price)));
            // rows[1] is the first leaf and carries the name of the price list its price came
            // from.
            Assert.Equal("Base prices 2025", rows[1].PriceListName);
        }

        [Fact]
        public void EachRoundingFollowsItsOwnMode()
        {
            // Each preference drives a different rounder: conductors -1, parts 1, scheme spans -2.
            var prefs = new Prefs { P = { ConductorRoundingMode = -1, ReportRoundingMode = 1, SchemeSpanRoundingMode = -2 } };
            var cad = DispatchProxy.Create<ICadFacade, Luprec1>();
            // Mode -1 rounds 12.34 up to 13; parts mode 1 keeps one decimal, 12.3; scheme mode -2
            // takes the proxy's precision of 1, also 12.3.
            Assert.Equal(new[] { 13, 12.3, 12.3 }, new IRounding[] { new Rounding(prefs, cad), new RoundingForParts(prefs), new RoundingForSchemeSpans(prefs, cad) }.Select(r => r.Round(12.34)));
            // -2 (the drawing's precision) is not a parts mode: the value stays; -1 rounds up, but not on noise (1.1·100 = 110.00000000000001).
            Assert.Equal(12.34, new RoundingForParts(new Prefs { P = { ReportRoundingMode = -2 } }).Round(12.34));
            Assert.Equal(110, new RoundingForParts(new Prefs { P = { ReportRoundingMode = -1 } }).Round(1.1 * 100));
        }

        /// <summary>
        /// Drawn length 80, redefined 100. The plan length is the one chosen; the conductor length
        /// is plan × multiplier × (1 + 10%) + 5, rounded up: 80·2·1.1+5 = 181 and 100·2·1.1+5 =
        /// 225.
        /// </summary>
        [Theory]
        [InlineData(false, 80, 181)]
        [InlineData(true, 100, 225)] // 100·2·1.1+5 is 225.00000000000003 in doubles
        public void LengthsFollowThePlanOrTheRedefinedLength(bool useRedef, double plan, double length)
        {
            var prefs = new Prefs { P = { ConductorRoundingMode = -1 } };
            var conductor = new ConductorCadModel { Length_dwg = 80, Length_redef = 100, UseRedefLength = useRedef, Multiplier = 2, AdditionalPercent = 10, AdditionalLength1 = 5 };
            var spec = new ConductorSpecificator(new Rounding(prefs, null), prefs);
            Assert.Equal((plan, length), (spec.CalcPlanLength(conductor), spec.CalcConductorLength(conductor)));
            // The linear-object specificator makes the same choice between the drawn and the
            // redefined length, with no rounding given.
            Assert.Equal(plan, new LinearObjSpecificator().CalcPlanLength(new LinearObjCadModel { Length_dwg = 80, Length_redef = 100, UseRedefLength = useRedef }));
        }
    }
}
