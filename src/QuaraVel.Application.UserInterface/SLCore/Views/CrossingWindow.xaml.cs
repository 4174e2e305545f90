using System.Windows;
using QuaraVel.Application.UserInterface;

namespace SLCore.Views
{
    /// <summary>
    /// Interaction logic for CrossingWindow.xaml
    /// </summary>
    public partial class CrossingWindow : Window, IDialog
    {
        /// <summary>
        /// The form the dialog service creates; it sets the DataContext itself.
        /// </summary>
        public CrossingWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The view model comes from the caller, so all of the XAML bindings resolve against
        /// whatever object is passed in.
        /// </summary>
        public CrossingWindow(object viewModel)
        {
            InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
