using System.Collections.Generic;

namespace QuaraVel.Core.Entities.Mech
{
    /// <summary>
    /// Result for one span length L: the states of the ПУЭ modes and of the mounting temperatures.
    /// </summary>
    public class Result
    {
        public double L { get; set; }
        public string BaseModeName { get; set; }
        public List<State> States_pue { get; set; } = new List<State>();
        public List<State> States_mounting { get; set; } = new List<State>();
    }

    /// <summary>
    /// Conductor state in one mode: temperature t °C, specific load γ and stress σ (Pa-based), tension T N, sag f m.
    /// </summary>
    public class State
    {
        public string ModeName { get; set; }
        public double t { get; set; }
        public double γ { get; set; }
        public double σ { get; set; }
        public double T { get; set; }
        public double f { get; set; }
    }
}
