/*
 * Turns a conductor's raw values in newtons and metres into display values in kilonewtons and
 * millimetres, and picks a voltage from the type id.
 */
using System;

namespace QuaraVel.Core.Entities
{
    public class ConductorWindowViewModel
    {
        public string Name { get; set; }
        public double MBL { get; set; }
        public string Tmax { get; set; }
        public string Tmax_annual { get; set; }
        public double Diameter { get; set; }
        public double Voltage { get; set; }

        /// <summary>
        /// Example: mbl 70000, tmax 14000 and diameter 0.012 give MBL 70, Diameter 12 and Tmax
        /// "14\t(20%)", where the percentage is tmax over mbl rounded to a whole number. Any type
        /// id other than the four listed gets 400.
        /// </summary>
        public ConductorWindowViewModel(string name, double mbl, double tmax, double tmax_annual, double diameter, string idType)
        {
            Name = name;
            MBL = Math.Round(mbl / 1000, 1); // кН = H/1000
            Diameter = diameter * 1000; // мм = m/1000
            double tmax_kN = Math.Round(tmax / 1000, 1);
            double tmax_percent = Math.Round((tmax / mbl)*100, 0);
            double tmax_annual_kN = Math.Round(tmax_annual / 1000, 1);
            double tmax_annual_percent = Math.Round((tmax_annual / mbl) * 100, 0);
            if(idType == "OHLwire10" || idType == "ucabel10")
            {
                Voltage = 10000;
            }
            else if(idType == "OHLwire35" || idType == "ucabel35")
            {
                Voltage = 35000;
            }
            else
            {
                Voltage = 400;
            }
            Tmax = $"{tmax_kN}\t({tmax_percent}%)";
            Tmax_annual = $"{tmax_annual_kN}\t({tmax_annual_percent}%)";
        }
    }
}
