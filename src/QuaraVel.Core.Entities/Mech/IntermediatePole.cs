namespace QuaraVel.Core.Entities.Mech
{
    /// <summary>
    /// Strength data of the intermediate pole's post: moment Mст N·m, lengths Hст, H1, H m, area A m², mass G1 kg,
    /// deflections f, f1 m, factors β and Cx.
    /// </summary>
    public class IntermediatePole
    {
        public string Name { get; set; }
        public double Mст { get; set; }
        public double Hст { get; set; }
        public double H1 { get; set; }
        public double H { get; set; }
        public double A { get; set; }
        public double G1 { get; set; }
        public double f { get; set; }
        public double f1 { get; set; }
        public double β { get; set; }
        public double Cx { get; set; }
    }
}
