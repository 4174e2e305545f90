/*
 * Pairs a control measurement with its sag-tension results; the result list starts empty rather
 * than null.
 */
namespace QuaraVel.Core.Entities.Mech
{
    using System.Collections.Generic;

    public class CrossingCalcResult
    {
        public ControlMeasurement ControlMeasurement { get; set; }

        public List<SagTensionCalcResult> SagTensionResults { get; set; } = new List<SagTensionCalcResult>();
    }
}
