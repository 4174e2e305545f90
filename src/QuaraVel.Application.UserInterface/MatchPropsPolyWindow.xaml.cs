/*
 * Window shell for the property-matching dialog. Its explicit IDialog members forward DataContext,
 * DialogResult, Owner, Close and ShowDialog to the Window's own members, so callers can drive it
 * through the interface.
 */
using System.Windows;

namespace QuaraVel.Application.UserInterface
{
    /// <inheritdoc cref="Window" />
    /// <summary>
    /// Form for selecting properties to copy for new subelements
    /// </summary>
    public partial class MatchPropsPolyWindow : Window, IDialog
    {
        public MatchPropsPolyWindow()
        {
            InitializeComponent();
        }


        #region IDialog Members

        object IDialog.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }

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

        /// <summary>
        /// Blocks until the window closes, then returns the DialogResult set while it was open.
        /// </summary>
        bool? IDialog.ShowDialog()
        {
            return ShowDialog();
        }

        #endregion
    }
}
