using QuaraVel.Core.Entities;

namespace QuaraVel.Application.Services {
    /// <summary>
    /// Lengths of linear objects, by the rule ConductorSpecificator.CalcPlanLength and
    /// TrenchSpecificator.CalculateLength use (the models share no type to join them on).
    /// </summary>
    public class LinearObjSpecificator : BaseSpecificator {
        public double CalcPlanLength(LinearObjCadModel linearObj) => linearObj.UseRedefLength ? linearObj.Length_redef : linearObj.Length_dwg;
    }
}
