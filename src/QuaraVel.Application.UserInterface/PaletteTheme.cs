using System.Windows.Controls;
using System.Windows.Media;

namespace QuaraVel.Application.UserInterface
{
    /// <summary>
    /// The palette tabs follow the CAD host's dark theme; the light one keeps the system colours.
    /// </summary>
    internal static class PaletteTheme
    {
        public static void Apply(Control control, bool isDark)
        {
            if (!isDark) return;
            control.Background = new SolidColorBrush(Color.FromRgb(0x3B, 0x44, 0x53));
            control.Foreground = Brushes.WhiteSmoke;
        }
    }
}
