/*
 * Extends the shared conductor data with a second suspension height, a load, two clearances, an
 * offset and a vibration flag. The base constructor takes the common values, with z becoming H,
 * and this constructor stores the rest.
 */
namespace QuaraVel.Core.Entities.Mech
{
    /// <summary>
    /// Feeder conductor of the mechanical calculation; z and z2 are its heights at the two poles, x its offset.
    /// </summary>
    public class Conductor : ConductorBase
    {
        /// <summary>
        /// The annual vibration tension passed in as tmaxAnnualVibApplied becomes the base's
        /// T_max_сг_вибр. z goes to H, while z2 stays here as Z2.
        /// </summary>
        public Conductor(string partId, double diameter, double weight, double crossSection, double elasticModule, double alpha,
            double tmax, double tmaxAnnual, double tmaxAnnualVibApplied, double Tн, double z, double z2, double load,
            double clearancePop, double clearanceUnpop, double x, bool preventVibrations)
            : base(partId, diameter, weight, crossSection, elasticModule, alpha, tmax, tmaxAnnual, tmaxAnnualVibApplied, Tн, z)
        {
            Z2 = z2;
            Load = load;
            Clearance_pop = clearancePop;
            Clearance_unpop = clearanceUnpop;
            X = x;
            PreventVibrations = preventVibrations;
        }

        public double Z2 { get; set; }
        public double Load { get; set; }
        public double Clearance_pop { get; set; }
        public double Clearance_unpop { get; set; }
        public double X { get; set; }
        public bool PreventVibrations { get; set; }
    }
}
