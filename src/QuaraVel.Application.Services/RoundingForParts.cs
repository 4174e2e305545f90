/*
 * Rounds part quantities by a mode read from preferences once, at construction. A mode of zero or
 * more keeps that many decimals and rounds halves away from zero, so 2.5 with mode 0 gives 3. A
 * mode of -1 rounds up to a whole number, and any other value leaves the quantity unchanged.
 */
using System;
using QuaraVel.Core.Entities;

namespace QuaraVel.Application.Services
{
    public class RoundingForParts : IRounding
    {
        private readonly Preferences preferences;

        public RoundingForParts(IPreferencesRepository preferencesRepository)
        {
            preferences = preferencesRepository.GetPreferences();
        }

        public double Round(double value)
        {
            if (preferences.ReportRoundingMode >= 0)
            {
                return Math.Round(value, preferences.ReportRoundingMode, MidpointRounding.AwayFromZero);
            }
            if (preferences.ReportRoundingMode == -1)
            {
                // Rounding to 7 decimals first keeps floating-point noise such as 2.0000000001
                // from being raised to 3.
                return Math.Ceiling(Math.Round(value, 7));
            }
            return value;
        }
    }
}
