/*
 * Palette control for choosing a structure from a tree. Selections and clicks write the chosen
 * name, and whether it is a user structure, into the view model; right presses clear the name, and
 * menu and hyperlink clicks are forwarded to view model commands. Hovering over an item's panel
 * starts a 400 ms timer, and when it fires a popup bound to that item opens beside the panel.
 * Leaving the panel, the popup or the control stops the timer and closes the popup unless the
 * mouse has moved into it.
 */
using QuaraVel.Core.Entities;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
namespace QuaraVel.Application.UserInterface
{
    /// <summary>
    /// Interaction logic for SelectStructureControl.xaml
    /// </summary>
    public partial class SelectStructureControl : UserControl
    {
        #region Fields

        /// <summary>
        /// Delays the hover popup; every leave handler stops it, so a pending tick cannot open a
        /// popup for an item the mouse has already left.
        /// </summary>
        private readonly DispatcherTimer delayTimer = new DispatcherTimer(DispatcherPriority.Normal) {Interval = TimeSpan.FromMilliseconds(400)};

        #endregion

        #region Constructor

        public SelectStructureControl()
        {
            InitializeComponent();
        }

        public SelectStructureControl(SelectStructureViewModel datacontext)
        {
            InitializeComponent();
            DataContext = datacontext;
        }

        public SelectStructureControl(SelectStructureViewModel datacontext, bool isDark, string cadName) : this(datacontext)
        {
            // Runs after the chained constructor has set the data context.
            PaletteTheme.Apply(this, isDark);
        }

        #endregion
        
        #region Selecting structure

        private void SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ISelectStructureVM vm = DataContext as ISelectStructureVM;
            if (vm != null)
            {
                if (e.NewValue is StructurePaletteViewModel)
                {
                    vm.StructureName = ((StructurePaletteViewModel)e.NewValue).Name;
                    vm.IsUserStructure = false;
                }
                else if (e.NewValue is UserStructurePaletteViewModel)
                {
                    vm.StructureName = ((UserStructurePaletteViewModel)e.NewValue).Name;
                    vm.IsUserStructure = true;
                }
                else
                {
                    // A selection that is neither kind of palette item, including a cleared
                    // selection with a null NewValue, empties the name but leaves IsUserStructure
                    // at its previous value.
                    vm.StructureName = string.Empty;
                }
            }
        }
        private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ISelectStructureVM vm = DataContext as ISelectStructureVM;
            if (vm != null)
            {
                StackPanel stackPanel = sender as StackPanel;
                if (stackPanel != null)
                {
                    // The panel's own DataContext is the item it displays, so the name is read
                    // from there and not from the tree's selection.
                    StructurePaletteViewModel structure = stackPanel.DataContext as StructurePaletteViewModel;
                    if (structure != null)
                    {
                        vm.StructureName = structure.Name;
                        vm.IsUserStructure = false;
                        return;
                    }
                }
                StackPanel userStackPanel = sender as StackPanel;
                if (userStackPanel != null)
                {
                    UserStructurePaletteViewModel structure = userStackPanel.DataContext as UserStructurePaletteViewModel;
                    if (structure != null)
                    {
                        vm.StructureName = structure.Name;
                        vm.IsUserStructure = true;
                        return;
                    }
                }
                // Reached when the panel's data is neither structure type or the sender is not a
                // StackPanel.
                vm.StructureName = string.Empty;
            }
        }
        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            if (DataContext is SelectStructureViewModel vm)
            {
                vm.InsertStructure.Execute(string.Empty);
            }
            delayTimer.Stop();
            // The popup is a separate window, so leaving the control may mean moving into the
            // popup; in that case it stays open until MyPopup_MouseLeave closes it.
            if (!myPopup.IsMouseOver)
            {
                myPopup.IsOpen = false;
            }
        }
        private void DeleteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem)
            {
                UserStructurePaletteViewModel structure = ((MenuItem)sender).DataContext as UserStructurePaletteViewModel;
                if (structure != null)
                {
                    SelectStructureViewModel vm = DataContext as SelectStructureViewModel;
                    if (vm != null)
                    {
                        // The menu item's DataContext is the palette item it belongs to, so only
                        // user structures can be deleted from here.
                        vm.DeleteUserStructure.Execute(structure.Name);
                    }
                }
            }
        }
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            if(sender is Hyperlink)
            {
                ISelectStructureVM vm = DataContext as ISelectStructureVM;
                if(vm != null)
                {
                    FileLink flnk = (sender as Hyperlink).DataContext as FileLink;
                    if(flnk != null)
                    {
                        vm.NavigateCommand.Execute(flnk);
                    }
                }
            }
        }
        private void UserControl_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            ISelectStructureVM vm = DataContext as ISelectStructureVM;
            if(vm != null)
            {
                // Preview runs before child elements see the press, so the name is cleared
                // whichever item is under the mouse.
                vm.StructureName = string.Empty;
            }
        }
        #endregion

        #region MouseEvents

        private void StackPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            delayTimer.Tick += (obj, ea) =>
            {
                delayTimer.Stop();
                var stackPanel = (StackPanel)sender;
                // The tick arrives 400 ms after the enter; if the mouse has left this panel by
                // then, nothing is shown.
                if (!stackPanel.IsMouseOver) return;

                // The enter event's source is walked up to its TreeViewItem, and the selected item
                // does not get the hover highlight.
                var item = VisualUpwardSearch(e.OriginalSource as DependencyObject);
                if (item != null && !item.IsSelected)
                {
                    stackPanel.Background = Brushes.AliceBlue;
                }

                myPopup.DataContext = stackPanel.DataContext;
                myPopup.PlacementTarget = stackPanel;
                myPopup.IsOpen = true;
                myPopup.HorizontalOffset = CalculatePopupOffset(stackPanel);
            };
            delayTimer.Start();
        }
        /// <summary>
        /// Example: with a 300-wide viewport and the panel's right edge at 350 in tree coordinates,
        /// scrOffset is -50 and mainOffset is 300. If the popup still fits on the primary screen,
        /// the result is -50, which shifts the popup left by the clipped width. A right edge at 250
        /// gives 0.
        /// </summary>
        private double CalculatePopupOffset(StackPanel panel)
        {
            var treeSize = SystemParameters.FullPrimaryScreenWidth;
            var mousePosX = panel.TranslatePoint(new Point(panel.ActualWidth, 0), treeView1).X;
            var scrOffset = scrollViewer.ViewportWidth - mousePosX;
            var mainOffset = scrOffset < 0 ? mousePosX + scrOffset : mousePosX;
            // The || binds tighter than ?:, so the result is 0 whenever the popup would pass the
            // screen width or the panel ends inside the viewport.
            return panel.PointToScreen(new Point(mainOffset + popBorder.ActualWidth, 0)).X - treeSize > 0 || scrOffset > 0 ? 0 : scrOffset;

        }
        private void StackPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            delayTimer.Stop();
            if (!myPopup.IsMouseOver)
            {
                myPopup.IsOpen = false;
                ((StackPanel) sender).Background = null;
            }
        }
        private void MyPopup_MouseLeave(object sender, MouseEventArgs e)
        {
            delayTimer.Stop();
            myPopup.IsOpen = false;
            ((StackPanel) myPopup.PlacementTarget).Background = null;
        }
        private static TreeViewItem VisualUpwardSearch(DependencyObject source)
        {
            // Climbs visual parents until a TreeViewItem is found; returns null for a null source
            // or when no ancestor is a TreeViewItem.
            while (source != null && !(source is TreeViewItem))
                source = VisualTreeHelper.GetParent(source);

            return source as TreeViewItem;
        }

        #endregion

        #region Scrolling

        private void Scroll_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // This uses integer division, so a 120-unit wheel notch moves 40 units. A positive
            // Delta lowers the offset and scrolls up.
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta/3);
        }
        private void TreeViewItem_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            e.Handled = true;
        }

        #endregion
    }
}
