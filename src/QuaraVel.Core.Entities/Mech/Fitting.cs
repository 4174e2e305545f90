using System;

namespace QuaraVel.Core.Entities.Mech
{
    /// <summary>
    /// Fitting hung on the pole: mass kg at height Z and offset X, m. Same XML shape as the UI's FittingVM.
    /// </summary>
    [Serializable]
    public class Fitting : ICloneable
    {
        public string Name { get; set; }
        public double Mass { get; set; }
        public double Z { get; set; }
        public double X { get; set; }

        public object Clone() => MemberwiseClone();
    }
}
