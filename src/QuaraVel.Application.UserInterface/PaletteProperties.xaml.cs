using System.Windows.Controls;
using QuaraVel.Application.UserInterface.ViewModels;
using QuaraVel.Core.Entities;

namespace QuaraVel.Application.UserInterface
{
    /// <summary>
    /// The palette's properties tab: the data of the object selected in the drawing, or a message
    /// when there is none to show.
    /// </summary>
    public partial class PaletteProperties : UserControl
    {
        public PaletteProperties(Preferences preferences, string cadName)
        {
            InitializeComponent();
            PaletteTheme.Apply(this, preferences.IsDarkTheme);
        }

        public void ShowNothing(string message) => content.Content = message;

        public void ShowStructure(StructureDrawingViewModel viewModel) => content.Content = viewModel;

        public void ShowConductorObject(ConductorDrawingViewModel viewModel) => content.Content = viewModel;

        public void ShowTrenchObject(TrenchDrawingViewModel viewModel) => content.Content = viewModel;

        public void ShowLinearObject(LinearObjDrawingViewModel viewModel) => content.Content = viewModel;
    }
}
