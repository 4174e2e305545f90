using System.Windows;

namespace SLCore.Views
{
    /// <summary>
    /// Interaction logic for CrossingWindow.xaml
    /// </summary>
    public partial class CrossingWindow : Window
    {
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
