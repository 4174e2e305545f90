/*
 * Switches the current thread's formatting and UI culture to the culture stored in user
 * preferences, and back again. The cultures in effect when an instance is built are kept in static
 * fields, so the most recently created instance decides what RestoreCultures returns to.
 * SetCultures also sets the default WPF element language from the preferred culture, at most once
 * per process. SetBeforeRestoreAfter runs an action between the two calls.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using QuaraVel.Core.Entities;

namespace QuaraVel.Application.Services
{
    public class CultureSwitcher
    {
        private static CultureInfo prevCulture;
        private static CultureInfo prevUICulture;
        private readonly IPreferencesRepository preferencesRepository;
        private readonly ICommandLine commandLine;
        private static bool frameworkLanguagePropertyIsSet;

        public CultureSwitcher(IPreferencesRepository preferencesRepository, ICommandLine commandLine)
        {
            this.preferencesRepository = preferencesRepository;
            this.commandLine = commandLine;
            prevCulture = Thread.CurrentThread.CurrentCulture;
            prevUICulture = Thread.CurrentThread.CurrentUICulture;
        }

        public void SetCultures()
        {
            var preferences = preferencesRepository.GetPreferences();
            Thread.CurrentThread.CurrentCulture = preferences.Culture;
            Thread.CurrentThread.CurrentUICulture = preferences.Culture;
            // The default language metadata can be overridden for FrameworkElement only once, so
            // the static flag guards it; it is set in finally, so a failed attempt is reported on
            // the command line and not retried, and later culture changes never update the element
            // language.
            if (!frameworkLanguagePropertyIsSet)
            {
                try
                {
                    FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
                                  new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(preferences.Culture.IetfLanguageTag)));
                }
                catch (Exception e)
                {
                    commandLine.WriteMessage(e.Message);
                }
                finally
                {
                    frameworkLanguagePropertyIsSet = true;
                }
            }
        }

        /// <summary>
        /// Null saved cultures are skipped, leaving the thread's current culture as it is.
        /// </summary>
        public void RestoreCultures()
        {
            if (prevCulture != null)
            {
                Thread.CurrentThread.CurrentCulture = prevCulture;
            }
            if (prevUICulture != null)
            {
                Thread.CurrentThread.CurrentUICulture = prevUICulture;
            }
        }

        public void SetBeforeRestoreAfter(Action action)
        {
            SetCultures();
            action();
            RestoreCultures();
        }
    }
}
