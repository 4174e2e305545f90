namespace QuaraVel.Core.Entities.Mech
{
    /// <summary>
    /// Service-line branch of the mechanical calculation, with its span in m.
    /// </summary>
    public class Branch : ConductorBase
    {
        public Branch(string partId, double diameter, double weight, double crossSection, double elasticModule, double alpha,
            double tmax, double tmaxAnnual, double tmaxAnnualVibB, double Tн, double z, double span)
            : base(partId, diameter, weight, crossSection, elasticModule, alpha, tmax, tmaxAnnual, tmaxAnnualVibB, Tн, z)
        {
            Span = span;
        }

        public double Span { get; set; }
    }
}
