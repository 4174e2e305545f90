/*
 * Shows the about dialog as a window that closes itself when Escape is pressed, caught in the
 * preview key event.
 */
using System.Windows;
using System.Windows.Input;

namespace QuaraVel.Application.UserInterface
{
    public partial class AboutWindow : Window, IDialog
    {
        public AboutWindow()
        {
            InitializeComponent();

            PreviewKeyDown += (s, e) =>
                {
                    if (e.Key == Key.Escape)
                        Close();
                };
        }
    }
}
