/*
 * Binds the commands tab to its view model and applies the dark palette colours when isDark is
 * set.
 */
using System.Windows.Controls;
using QuaraVel.Application.UserInterface.ViewModels;

namespace QuaraVel.Application.UserInterface
{
    /// <summary>
    /// The palette's commands tab.
    /// </summary>
    public partial class PaletteCommands : UserControl
    {
        public PaletteCommands(PaletteCommandsViewModel viewModel, bool isDark, string cadName)
        {
            InitializeComponent();
            DataContext = viewModel;
            // For the light theme this does nothing, so the system colours stay.
            PaletteTheme.Apply(this, isDark);
        }
    }
}
