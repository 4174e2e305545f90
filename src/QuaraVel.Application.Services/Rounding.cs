/*
 * Rounds values as the mode from a preferences snapshot directs: non-negative means decimal
 * places, -1 a whole-number ceiling, -2 places from the CAD facade, others unchanged.
 */
using System;
using QuaraVel.Core.Entities;

namespace QuaraVel.Application.Services {
    public class Rounding : IRounding {
        private readonly Preferences preferences;
        private readonly ICadFacade cadFacade;

        public Rounding(IPreferencesRepository preferencesRepository, ICadFacade cadFacade) {
            // Preferences are read once here, so later preference changes don't reach this
            // instance.
            preferences = preferencesRepository.GetPreferences();
            this.cadFacade = cadFacade;
        }

        /// <summary>The preference this rounding follows; RoundingForSchemeSpans reads its own.</summary>
        protected virtual int Mode(Preferences preferences) => preferences.ConductorRoundingMode;

        public double Round(double value) {
            if(Mode(preferences) >= 0) {
                return Math.Round(value, Mode(preferences), MidpointRounding.AwayFromZero);
            }
            if(Mode(preferences) == -1) {
                // Rounding to 7 places first stops float noise such as 2.0000000001 from ceiling
                // to 3.
                return Math.Ceiling(Math.Round(value, 7));
            }
            if(Mode(preferences) == -2) {
                return Math.Round(value, cadFacade.GetLUPREC(), MidpointRounding.AwayFromZero);
            }
            return value;
        }
    }
}
