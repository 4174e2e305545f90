using System.Windows.Controls;

namespace QuaraVel.Application.UserInterface
{
    /// <summary>
    /// The palette's cables tab: a click on a conductor or trench starts drawing it.
    /// </summary>
    public partial class SelectLinearObjectControl : UserControl
    {
        public SelectLinearObjectControl(SelectLinearObjectViewModel viewModel, bool isDark, string cadName)
        {
            InitializeComponent();
            DataContext = viewModel;
            PaletteTheme.Apply(this, isDark);
        }
    }
}
