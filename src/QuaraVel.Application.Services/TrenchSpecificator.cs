/*
 * Computes a trench's earthwork amounts and its bill of materials from a trapezoidal
 * cross-section. The length is the redefined length or the drawing length. Per-meter amounts are
 * cross-section areas for the bottom width, a height and the wall tilt in degrees, and each total
 * multiplies its per-meter amount by that length. The parts list merges the fixed parts, the
 * per-meter parts scaled by length, and the underlayer material as a part whose quantity is its
 * volume.
 */
using System.Collections.Generic;
using System.Linq;
using QuaraVel.Core.Entities;
using System;

namespace QuaraVel.Application.Services
{
    public class TrenchSpecificator : BaseSpecificator
    {
        public IEnumerable<PartCadModel> GetAllEnabledParts(TrenchCadModel trench)
        {
            double length = CalculateLength(trench);
            List<PartCadModel> allParts = GetAllExtraParts(trench, length);

            var undeLayerPart = new PartCadModel()
            {
                Id = trench.Underlayer,
                Quantity = GetAreaOfTrapezium(trench.Width, trench.UnderllayerThickness, trench.TiltAngle) * length
            };
            ClonePartToCollection(undeLayerPart, allParts);

            return allParts;
        }

        public List<PartCadModel> GetAllExtraParts(TrenchCadModel trench, double length)
        {
            List<PartCadModel> allParts = new List<PartCadModel>();
            foreach (var part in trench.Parts.Where(n => n.IsOn && !(n.Quantity == 0)))
            {
                ClonePartToCollection(part, allParts);
            }

            foreach (var part in trench.Parts_1m.Where(n => n.IsOn && !(n.Quantity == 0)))
            {
                var cloned = (PartCadModel)part.Clone();
                cloned.Quantity *= length;
                ClonePartToCollection(cloned, allParts);
            }

            return allParts;
        }

        public double CalculateLength(TrenchCadModel trench)
        {
            return trench.UseRedefLength ? trench.Length_redef : trench.Length_dwg;
        }

        private double GetAreaOfTrapezium(double a, double h, double angle)
        {
            double rad = angle * (Math.PI / 180.0);
            // With both walls tilted by the angle (0 gives a rectangle), the top width is a +
            // 2·h·tan, so the area h·(a + top)/2 reduces to this. Width 0.5, height 1 and 45
            // degrees give 1.5.
            return h * (a + h * Math.Tan(rad));
        }

        public double CalculateDigging(TrenchCadModel trench)
        {
            double diggingBy1M = CalculateDigging_1m(trench);

            double length = CalculateLength(trench);

            return diggingBy1M * length;
        }

        public double CalculateUnderlayerVolume(TrenchCadModel trench)
        {
            double underlayerBy1M = CalculateUnderlayerVolume_1m(trench);

            double length = CalculateLength(trench);

            return underlayerBy1M * length;
        }

        public double CalculateBackfilling(TrenchCadModel trench)
        {
            var backFilling_1m = CalculateBackfilling_1m(trench);

            double length = CalculateLength(trench);

            return backFilling_1m * length;
        }

        public double CalculateDigging_1m(TrenchCadModel trench)
        {
            return GetAreaOfTrapezium(trench.Width, trench.Depth, trench.TiltAngle);
        }

        public double CalculateUnderlayerVolume_1m(TrenchCadModel trench)
        {
            return GetAreaOfTrapezium(trench.Width, trench.UnderllayerThickness, trench.TiltAngle);
        }

        public double CalculateBackfilling_1m(TrenchCadModel trench)
        {
            var digging_1m = CalculateDigging_1m(trench);

            var underLayer_1m = CalculateUnderlayerVolume_1m(trench);

            // The underlayer fills the bottom of the trench with the same width and tilt, so the
            // rest of the dug section is backfilled. For example, digging 1.5 minus an underlayer
            // of 0.2·(0.5 + 0.2) = 0.14 leaves 1.36 per meter.
            var backFilling_1m = digging_1m - underLayer_1m;

            return backFilling_1m;
        }
    }
}
