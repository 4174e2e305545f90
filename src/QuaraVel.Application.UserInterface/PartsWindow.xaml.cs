/*
 * Modal window that closes on Escape and passes the tree view's selected Item to its
 * PartsWindowViewModel as SelectedFolder. It exposes its Window members through IDialog, so code
 * holding only the interface can set the data context and owner, show it modally and read the
 * result.
 */
using QuaraVel.Core.Entities;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace QuaraVel.Application.UserInterface
{
    /// <summary>
    /// Interaction logic for PartsWindow.xaml
    /// </summary>
    public partial class PartsWindow : Window, IDialog
    {
        #region Constructor

        public PartsWindow()
        {
            InitializeComponent();
            // PreviewKeyDown tunnels from the window down to its children, so Escape closes the
            // window even when a focused child control would otherwise consume the key.
            PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Escape)
                {
                    Close();
                }
            };
        }

        #endregion

        #region Expand and collapse actions

        private void TreeViewItem_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Marking the request handled stops it from reaching the enclosing scroll viewer, so
            // selecting or focusing a node does not scroll the tree.
            e.Handled = true;
        }
        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeView tv = sender as TreeView;
            if (tv != null)
            {
                Item item = tv.SelectedItem as Item;
                if (item != null)
                {
                    PartsWindowViewModel vm = DataContext as PartsWindowViewModel;
                    if (vm != null)
                    {
                        // Only selections that are Item instances reach the view model; any other
                        // selection leaves SelectedFolder unchanged.
                        vm.SelectedFolder = item;
                    }
                }
            }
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
            get{ return Owner;}
            set{ Owner = value;}
        }
        void IDialog.Close()
        {
            this.Close();
        }
        bool? IDialog.ShowDialog()
        {
            return this.ShowDialog();
        }
        #endregion
    }
}
