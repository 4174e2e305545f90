using System;
using System.ComponentModel;

namespace QuaraVel.Core.Entities.Mech
{
    /// <summary>
    /// Climate and terrain of the line and the ПУЭ coefficients of the mechanical calculation, in SI units
    /// (ρ kg/m³, φ rad, W Pa, b m, t °C). Serialised as Calculation.Climat.
    /// </summary>
    [Serializable]
    public class LineEnvironment : ICloneable, IDataErrorInfo
    {
        public double ρ { get; set; }
        public double g { get; set; }
        public double φ { get; set; }
        public TypeOfTerrain TypeOfTerritory { get; set; }
        public TypeOfTerrainByWind TypeOfTerritoryByWind { get; set; }
        public int WindRegion { get; set; }
        public int IceRegion { get; set; }
        public double W0 { get; set; }
        public double Wг { get; set; }
        public double Bэ { get; set; }
        public double Bу { get; set; }
        public double tсг { get; set; }
        public double tmin { get; set; }
        public double tmax { get; set; }
        public double tw0 { get; set; }
        public double tг { get; set; }
        public double k_w { get; set; }
        public double k_i { get; set; }
        public double k_d { get; set; }
        public double γ_pw { get; set; }
        public double γ_pг { get; set; }
        public double γ_fw { get; set; }
        public double γ_fг { get; set; }
        public double γ_d { get; set; }
        public double γ_d_арм { get; set; }
        public double γ_м_анк { get; set; }
        public double γ_м_крюк { get; set; }

        /// <summary>
        /// All members are values, so a memberwise copy is a full copy.
        /// </summary>
        public object Clone() => MemberwiseClone();

        /// <summary>
        /// No checks are defined for these values: every property and the whole object report no error.
        /// </summary>
        public string this[string columnName] => string.Empty;

        public string Error => string.Empty;
    }
}
