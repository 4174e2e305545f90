using System;
using QuaraVel.Core.Entities;

namespace QuaraVel.Application.Services {
    public class Rounding : IRounding {
        private readonly Preferences preferences;
        private readonly ICadFacade cadFacade;

        public Rounding(IPreferencesRepository preferencesRepository, ICadFacade cadFacade) {
            // Preferences are read once here, so a mode changed later is not seen by this
            // instance.
            preferences = preferencesRepository.GetPreferences();
            this.cadFacade = cadFacade;
        }

        public double Round(double value) {
            // Zero or more is a decimal count; Math.Round throws above 15. Midpoints go away from
            // zero: 2.345 at 2 gives 2.35.
            if(preferences.ConductorRoundingMode >= 0) {
                return Math.Round(value, preferences.ConductorRoundingMode, MidpointRounding.AwayFromZero);
            }
            // Ceiling moves negatives toward zero: -2.5 gives -2.
            if(preferences.ConductorRoundingMode == -1) {
                return Math.Ceiling(value);
            }
            if(preferences.ConductorRoundingMode == -2) {
                return Math.Round(value, cadFacade.GetLUPREC(), MidpointRounding.AwayFromZero);
            }
            // Negative modes other than -1 and -2 leave the value unchanged.
            return value;
        }
    }
}
