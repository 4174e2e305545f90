/*
 * Dialog window whose only logic is the explicit IDialog implementation. It forwards the data
 * context, dialog result, owner, Close and ShowDialog to the Window's own members, so callers can
 * drive it through the interface.
 */
using System.Windows;

namespace QuaraVel.Application.UserInterface
{
    /// <summary>
    /// Interaction logic for SendStructure.xaml
    /// </summary>
    public partial class SendStructure : Window, IDialog
    {
        #region Constructor

        public SendStructure()
        {
            InitializeComponent();
        }

        #endregion

        #region IDialog implemntation

        object IDialog.DataContext
        {
            get{return DataContext;}
            set{DataContext = value;}
        }
        bool? IDialog.DialogResult
        {
            get{return DialogResult;}
            set{DialogResult = value;}
        }
        Window IDialog.Owner
        {
            get{return Owner;}
            set{Owner = value;}
        }
        void IDialog.Close()
        {
            this.Close();
        }
        bool? IDialog.ShowDialog()
        {
            // Blocks until the window closes, then returns the DialogResult set by then.
            return this.ShowDialog();
        }
        #endregion
    }
}
