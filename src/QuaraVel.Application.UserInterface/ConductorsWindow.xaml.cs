/*
 * Dialog code-behind that loads its XAML layout and makes mouse-wheel scrolling gentler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace QuaraVel.Application.UserInterface
{
    /// <summary>
    /// Логика взаимодействия для ConductorsWindow.xaml
    /// </summary>
    public partial class ConductorsWindow : IDialog
    {
        public ConductorsWindow() =>
            InitializeComponent();

        /// <summary>
        /// One wheel notch up (Delta 120) lifts the scroll offset by 40 pixels.
        /// </summary>
        private void Scroll_PreviewMouseWheel(object sender, MouseWheelEventArgs e) =>
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - (e.Delta / 3));
    }
}
