using QuaraVel.Core.Entities;

namespace QuaraVel.Application.Services {
    /// <summary>
    /// The "span" rounding of the line scheme's span lengths: the conductor rules over SchemeSpanRoundingMode.
    /// </summary>
    public class RoundingForSchemeSpans : Rounding {
        public RoundingForSchemeSpans(IPreferencesRepository preferencesRepository, ICadFacade cadFacade) : base(preferencesRepository, cadFacade) { }

        protected override int Mode(Preferences preferences) => preferences.SchemeSpanRoundingMode;
    }
}
