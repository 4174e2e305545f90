/*
 * Code-behind for a WPF dialog window that implements IDialog explicitly, so callers can work with
 * it through the interface without depending on the window type.
 */
using System.Windows;

namespace QuaraVel.Application.UserInterface
{
    public partial class SelectPoleWindow : Window, IDialog
    {
        public SelectPoleWindow()
        {
            InitializeComponent();
        }

        #region DialogWindow

        object IDialog.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }

        /// <summary>
        /// This forwards to Window.DialogResult, so setting it while the window is shown modally
        /// also closes the window.
        /// </summary>
        bool? IDialog.DialogResult
        {
            get { return DialogResult; }
            set { DialogResult = value; }
        }

        Window IDialog.Owner
        {
            get { return Owner; }
            set { Owner = value; }
        }

        void IDialog.Close()
        {
            Close();
        }

        bool? IDialog.ShowDialog()
        {
            return ShowDialog();
        }

        #endregion DialogWindow
    }
}
