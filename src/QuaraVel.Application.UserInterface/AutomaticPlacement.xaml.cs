/*
 * Window usable as a dialog; it only loads its markup-defined content.
 */
using System.Windows;

namespace QuaraVel.Application.UserInterface
{
    public partial class AutomaticPlacement : Window, IDialog
    {
        public AutomaticPlacement()
        {
            InitializeComponent();
        }
    }
}
