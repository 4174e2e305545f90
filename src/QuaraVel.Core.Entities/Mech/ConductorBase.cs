namespace QuaraVel.Core.Entities.Mech
{
    /// <summary>
    /// Data of a suspended conductor shared by feeder conductors and branches, in SI units (m, kg/m, m², Pa, N).
    /// The constructor stores the catalogue values; stresses, drag coefficients and allowed tensions are left for
    /// the calculation to set.
    /// </summary>
    public abstract class ConductorBase
    {
        protected ConductorBase(string partId, double diameter, double weight, double crossSection, double elasticModule,
            double alpha, double tmax, double tmaxAnnual, double tmaxAnnualVib, double Tн, double z)
        {
            Name = partId;
            Diam = diameter;
            Mass = weight;
            S = crossSection;
            E = elasticModule;
            α = alpha;
            Tmax = tmax;
            T_max_сг = tmaxAnnual;
            T_max_сг_вибр = tmaxAnnualVib;
            this.Tн = Tн;
            H = z;
        }

        public string Name { get; set; }
        public double Diam { get; set; }
        public double Mass { get; set; }
        public double S { get; set; }
        public double E { get; set; }
        public double α { get; set; }
        public double Cx { get; set; }
        public double Cxг { get; set; }
        public double Tmax { get; set; }
        public double σ_max { get; set; }
        public double T_max_сг { get; set; }
        public double σ_max_сг { get; set; }
        public double T_max_сг_вибр { get; set; }
        public double σ_max_сг_вибр { get; set; }
        /// <summary>
        /// Tension limit set by the designer.
        /// </summary>
        public double Tн { get; set; }
        public double σ_н { get; set; }
        public double T_p_доп { get; set; }
        public double σ_p_доп { get; set; }
        public double T_сг_доп { get; set; }
        public double σ_сг_доп { get; set; }
        /// <summary>
        /// Suspension height on the pole, m.
        /// </summary>
        public double H { get; set; }
    }
}
