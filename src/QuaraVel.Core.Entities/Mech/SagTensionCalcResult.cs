/*
 * Holds one sag-tension result for a conductor in one climate mode: the tension at each end and
 * the curve points. CrossingDTO reads the first point as pole 1 and the last as pole 2.
 */
namespace QuaraVel.Core.Entities.Mech
{
    using System;
    using System.Collections.Generic;

    public class SagTensionCalcResult
    {
        public String ConductorName { get; set; }

        public String ConductorFeederNumber { get; set; }

        public ClimateConditionsPue Mode { get; set; }

        public Double H { get; set; }

        public Double TensionLeft { get; set; }

        public Double TensionRight { get; set; }

        public List<SimplePoint3D> Coordinates { get; set; }
    }
}
