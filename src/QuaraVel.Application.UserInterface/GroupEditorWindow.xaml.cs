/*
 * Code-behind for a modal group editor whose grid builds its columns from a data table in a
 * GroupEditorViewModel held in DataContext. While columns are generated, bookkeeping columns are
 * hidden, some columns become template columns taken from resources, captions come from the table,
 * and data columns get a width cap. Clicking a data column header highlights that column, and the
 * previously remembered header is cleared first. Closing, including via Escape, is cancelled when
 * the view model refuses to continue.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using QuaraVel.Core.Entities;
using Key = System.Windows.Input.Key;

namespace QuaraVel.Application.UserInterface
{
    public partial class GroupEditorWindow : Window, IDialog
    {
        /// <summary>
        /// The one header currently highlighted; null until a data column header is clicked.
        /// </summary>
        private DataGridColumnHeader lastModifiedColumnHeader;
        /// <summary>
        /// Alpha is 30 of 255, so the tint on highlighted cells lets the row background show
        /// through.
        /// </summary>
        private readonly Color color = Color.FromArgb(30, 71, 255, 0);

        public GroupEditorWindow()
        {
            InitializeComponent();
            // Escape goes through Close, so Window_Closing still runs and the view model can still
            // veto it.
            PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Escape)
                {
                    Close();
                }
            };
        }

        private void DataGrid1_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // Captured before any replacement, so the prefix test below checks the generated name,
            // not the caption set later.
            string colName = e.Column.Header.ToString();

            if ((colName == GroupEditorTableProps.RowTypeColName) ||
                (colName == GroupEditorTableProps.HeadingColName) ||
                (colName == GroupEditorTableProps.WeightColName) ||
                (colName == GroupEditorTableProps.HeadingOrderColName))
            {
                e.Cancel = true;
                return;
            }
            else if ((colName == GroupEditorTableProps.LongNameColName) ||
                (colName == GroupEditorTableProps.PartIdColName) ||
                (colName == GroupEditorTableProps.UnitColName) ||
                (colName == GroupEditorTableProps.TotalColName))
            {
                e.Column.IsReadOnly = true;

                // The template is looked up by column name plus "CellTemplate", so the Total
                // column uses TotalCellTemplate.
                DataGridTemplateColumn column = new DataGridTemplateColumn
                {
                    Header = colName,
                    CellTemplate = (DataTemplate)Resources[colName+"CellTemplate"]
                };

                e.Column = column;
            }

            //set column caption from binding source
            var model = (GroupEditorViewModel)DataContext;
            // Looks up the caption by the bound property name. Cancelled columns return above and
            // never reach this line.
            e.Column.Header = model.DataTbl.Columns[e.PropertyName].Caption;

            if (colName.StartsWith(GroupEditorTableProps.DataColNamePrefix))
            {
                e.Column.MaxWidth = 150;
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            var model = DataContext as GroupEditorViewModel;

            if (model != null)
                e.Cancel = !model.IsAllowedToContinue();
        }

        private void ColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            var columnHeader = sender as DataGridColumnHeader;

            if (columnHeader == null)
            {
                return;
            }

            ClearHighLighting();

            var column = columnHeader.Column;

            // Only data columns are highlighted. Clicking any other header just clears the
            // previous highlight.
            if (column.SortMemberPath.StartsWith(GroupEditorTableProps.DataColNamePrefix))
            {
                columnHeader.FontWeight = FontWeights.Bold;

                var cellStyle = new Style(typeof(DataGridCell));
                cellStyle.Setters.Add(new Setter(BackgroundProperty, new SolidColorBrush(color)));

                column.CellStyle = cellStyle;
                lastModifiedColumnHeader = columnHeader;
            }
        }

        private void ClearHighLighting()
        {
            if (lastModifiedColumnHeader != null)
            {
                lastModifiedColumnHeader.FontWeight = FontWeights.Normal;
                if (lastModifiedColumnHeader.Column != null)
                {
                    // Resets to a new empty cell style rather than restoring a saved one.
                    lastModifiedColumnHeader.Column.CellStyle = new Style(typeof(DataGridCell));
                }
            }
        }


        #region IDialog

        /// <summary>
        /// These explicit IDialog members forward to the Window's own members, so callers can drive
        /// the window through the interface.
        /// </summary>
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

        bool? IDialog.ShowDialog()
        {
            return ShowDialog();
        }

        #endregion
    }
}
