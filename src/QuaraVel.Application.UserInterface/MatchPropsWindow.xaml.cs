/*
 * WPF dialog window that hands its own DataContext, DialogResult, Owner, Close and ShowDialog to
 * callers through explicit IDialog members, so code holding only an IDialog can run it modally.
 */
using System.Windows;
using QuaraVel.Core.Entities;

namespace QuaraVel.Application.UserInterface
{
    /// <summary>
    /// Interaction logic for MatchPropsWindow.xaml
    /// </summary>
    public partial class MatchPropsWindow : Window, IDialog
    {
        public MatchPropsWindow()
        {
            InitializeComponent();
        }

        object IDialog.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }
        bool? IDialog.DialogResult
        {
            get { return DialogResult; }
            // In WPF, setting DialogResult on a window shown with ShowDialog also closes that
            // window.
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
    }
}
