/*
 * Computes a conductor's length and the parts it contributes to a bill of materials. The plan
 * length is either the redefined length or the drawing length. It is scaled by the multiplier and
 * an extra percentage, two additional lengths are added, and the result is rounded by the injected
 * conductor rounding. Per-meter parts are multiplied by that rounded length and merged by id with
 * the fixed parts. The conductor itself is then added as a part with its own name as id,
 * optionally commented with a formula tracing the calculation.
 */
using System.Collections.Generic;
using System.Linq;
using Ninject;
using QuaraVel.Core.Entities;
using QuaraVel.Resources;

namespace QuaraVel.Application.Services
{
    public class ConductorSpecificator : BaseSpecificator
    {
        private readonly IRounding rounding;
        private readonly IPreferencesRepository preferencesRepository;

        public ConductorSpecificator([Named("conductor")]IRounding rounding, IPreferencesRepository preferencesRepository)
        {
            this.rounding = rounding;
            this.preferencesRepository = preferencesRepository;
        }

        public IEnumerable<PartCadModel> GetAllEnabledParts(ConductorCadModel conductor)
        {
            double length = CalcConductorLength(conductor);
            double planLength = CalcPlanLength(conductor);
            
            List<PartCadModel> allParts = GetAllExtraParts(conductor, length);

            var conductorPart = new PartCadModel()
            {
                Id = conductor.Name,
                Quantity = length,
                Comment = GetCommentForBOM(conductor, planLength, length)
            };
            // If an extra part already has the conductor's name as its id, only the length is
            // added to that entry, and the formula comment is dropped.
            ClonePartToCollection(conductorPart, allParts);

            return allParts;
        }

        private string GetCommentForBOM(ConductorCadModel conductor, double planLength, double conductorLength)
        {
            // The preference is read on every call, so turning it off yields an empty comment.
            if(!preferencesRepository.GetPreferences().WriteConductorLengthComments)
            {
                return string.Empty;
            }
            double bufPercent = 1 + conductor.AdditionalPercent / 100.0;
            // Factors equal to 1 and additions equal to 0 are left out. For example, plan 10,
            // multiplier 2, 5 percent and a first addition of 0.5 give "10·2·1.05+0.5 = 21.5"
            // followed by the meter unit, if the rounding keeps 21.5.
            return string.Format("{0}", planLength)
                           + (conductor.Multiplier != 1 ? string.Format("·{0}", conductor.Multiplier) : string.Empty)
                           + (bufPercent != 1 ? string.Format("·{0}", bufPercent) : string.Empty)
                           + (conductor.AdditionalLength1 != 0 ? string.Format("+{0}", conductor.AdditionalLength1) : string.Empty)
                           + (conductor.AdditionalLength2 != 0 ? string.Format("+{0}", conductor.AdditionalLength2) : string.Empty)
                           + string.Format(" = {0} {1};", conductorLength, Res_Strings.units_meter);
        }

        private List<PartCadModel> GetAllExtraParts(ConductorCadModel conductor, double length)
        {
            List<PartCadModel> allParts = new List<PartCadModel>();
            foreach (var part in conductor.Parts.Where(n => n.IsOn && !(n.Quantity == 0)))
            {
                ClonePartToCollection(part, allParts);
            }

            foreach (var part in conductor.Parts_1m.Where(n => n.IsOn && !(n.Quantity == 0)))
            {
                var cloned = (PartCadModel)part.Clone();
                // Per-meter quantities scale with the rounded conductor length, so 0.2 per meter
                // on a length of 21.5 gives 4.3.
                cloned.Quantity *= length;
                ClonePartToCollection(cloned, allParts);
            }

            return allParts;
        }

        public double CalcConductorLength(ConductorCadModel conductor)
        {
            // + для расчета длины проводника Если используется переназначенная длина
            double planLength = CalcPlanLength(conductor);

            // + длина проводника = [ Длина кабельной расходки + ( Длина кабельной расходки * Процент ) ] * Умножить на
            double bufPercent = 1 + conductor.AdditionalPercent / 100.0;
            // Same example: 10 × 2 × 1.05 + 0.5 + 0 = 21.5 before rounding.
            var conductorLength = (planLength * conductor.Multiplier * bufPercent) + conductor.AdditionalLength1 + conductor.AdditionalLength2;
            return rounding.Round(conductorLength);
        }

        public double CalcPlanLength(ConductorCadModel conductor)
        {
            return conductor.UseRedefLength ? conductor.Length_redef : conductor.Length_dwg;
        }

        public string GetCalculationText(ConductorCadModel conductor)
        {
            // + для расчета длины проводника Если используется переназначенная длина
            double planLength = CalcPlanLength(conductor);

            double conductorLength = CalcConductorLength(conductor);

            double bufPercent = 1 + conductor.AdditionalPercent / 100.0;
            var additionalLength1 = conductor.AdditionalLength1;
            var additionalLength2 = conductor.AdditionalLength2;

            // Unlike the BOM comment, every term is printed even when it is 1 or 0, and the
            // numbers are formatted with the current culture.
            return string.Format("L = {0} x {1} x {2} + {3} + {4} = {5} {6};",
                planLength,
                conductor.Multiplier,
                bufPercent,
                additionalLength1,
                additionalLength2,
                conductorLength,
                Res_Strings.units_meter);
        }
    }
}
