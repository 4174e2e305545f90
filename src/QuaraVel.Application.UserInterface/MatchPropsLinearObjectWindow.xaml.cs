using System.Windows;

namespace QuaraVel.Application.UserInterface
{
    /// <summary>
    /// Dialog for MatchPropsLinearObjectVM; Window's own members implement IDialog.
    /// </summary>
    public partial class MatchPropsLinearObjectWindow : Window, IDialog
    {
        public MatchPropsLinearObjectWindow()
        {
            InitializeComponent();
        }
    }
}
