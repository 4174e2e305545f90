/*
 * Checks core entity behaviour without a database. It covers Crossing's wire height, sag and
 * clearance along a span, and its validation of where the object lies. It covers
 * NaturalComparator's ordering of names with numbers. It covers ConductorCadModel's XML round trip
 * while the thread culture writes decimals with a comma.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using QuaraVel.Core.Entities;
using Xunit;

namespace QuaraVel.Tests.Core
{
    public class CoreEntitiesTests
    {
        [Fact]
        public void CrossingGivesWireHeightAndClearanceAtTheObject()
        {
            // Default wires at 7.8 m with 1.2 m mid-span sag: at mid-span the wire hangs at 6.6 m.
            var crossing = new Crossing(100, 50) { Object_Z = 2 };
            // Clearance is the wire height at the object minus Object_Z: 6.6 − 2 = 4.6, compared
            // to two decimal places.
            Assert.Equal(4.6, crossing.Clearance, 2);
            Assert.Equal(1.2, crossing.Wire_Sag, 2);

            // Pole 2 stands 2 m higher: the wire rises towards it and the clearance follows.
            crossing.Pole2_Z = 2;
            // A quarter of the way along the 100 m span, the straight line from 7.8 m to 9.8 m is
            // at 8.3 m.
            crossing.Object_DistanceToPole1 = 25;
            crossing.Object_Z = 1;
            Assert.Equal(6.4, crossing.Clearance, 2);
            // The asserted 7.4 m matches 8.3 m less a parabolic sag of 4 · 1.2 · 0.25 · 0.75 = 0.9
            // m. The clearance then gives 7.4 − 1 = 6.4.
            Assert.Equal(7.4, crossing.GetWire_Z(25), 2);
        }

        [Fact]
        public void CrossingRejectsAnObjectOutsideTheSpan()
        {
            // The object lies 120 m from pole 1 on a 100 m span. The indexer reports an error
            // under both property names, and an empty string means no error.
            var crossing = new Crossing(100, 120);
            Assert.NotEqual(string.Empty, crossing["Span"]);
            Assert.NotEqual(string.Empty, crossing["Object_DistanceToPole1"]);
            Assert.Equal(string.Empty, new Crossing(100, 40)["Span"]);
        }

        [Fact]
        public void NaturalComparatorSortsNumbersByValue()
        {
            var names = new List<string> { "P10", "P2", "P1a", "P1", "A7" };
            names.Sort(new NaturalComparator());
            // Digit runs compare as numbers, so P2 comes before P10. A name that is a prefix comes
            // first, so P1 comes before P1a.
            Assert.Equal(new[] { "A7", "P1", "P1a", "P2", "P10" }, names);
        }

        [Fact]
        public void ConductorXmlRoundTripKeepsDataInAnyCulture()
        {
            var saved = Thread.CurrentThread.CurrentCulture;
            // de-DE writes 12.5 as "12,5". If the XML were written or parsed with the current
            // culture, the values below would not survive the round trip.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var conductor = new ConductorCadModel
                {
                    Name = "AL 50", ObjectType = "OHLwire10", Number = "3", Length_redef = 12.5,
                    UseRedefLength = true, AdditionalPercent = 2.5, Multiplier = 3, Start = "P1", End = "P2",
                };
                conductor.Parts.Add(new PartCadModel { Id = "clamp", Quantity = 1.5, IsOn = false, Comment = "c" });
                conductor.Parts_1m.Add(new PartCadModel { Id = "wire", Quantity = 1 });

                // The XML supplies the saved fields. Length_dwg comes from the last argument, and
                // Number stays "3" from the XML.
                var copy = new ConductorCadModel(conductor.ToXElement(), "1A", 99.5);

                Assert.Equal(("AL 50", "3", 12.5, true, 2.5, 3, "P2"),
                    (copy.Name, copy.Number, copy.Length_redef, copy.UseRedefLength, copy.AdditionalPercent, copy.Multiplier, copy.End));
                Assert.Equal(99.5, copy.Length_dwg);
                var part = Assert.Single(copy.Parts);
                Assert.Equal(("clamp", 1.5, false, "c"), (part.Id, part.Quantity, part.IsOn, part.Comment));
                Assert.Equal("wire", copy.Parts_1m.Single().Id);
            }
            finally
            {
                // Restored in finally so that later tests on this thread do not run under de-DE.
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }
    }
}
