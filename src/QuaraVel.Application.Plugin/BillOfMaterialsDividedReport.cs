/*
 * Draws a DataTable as an AutoCAD table, copying every column from
 * GroupEditorTableProps.FirstVisibleColIndex onward. The first DataTable row, and also the second
 * when structures are grouped, fill value rows under the captions. The remaining rows marked
 * "data" are grouped by heading into a bold heading row followed by their data rows. Widths,
 * borders and vertical caption text are then set before TableUtils.DrawTable places the table.
 */
using System;
using System.Linq;
using System.Data;
using QuaraVel.Core.Entities;
using ApplicationServices = Autodesk.AutoCAD.ApplicationServices;
using DatabaseServices = Autodesk.AutoCAD.DatabaseServices;

namespace QuaraVel.Application.Plugin
{
    public class BillOfMaterialsDividedReport
    {
        public void Draw(DataTable dataTable, Boolean structuresAreGrouped)
        {
            DatabaseServices.Database db = ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            DatabaseServices.ObjectId stID = TableUtils.CreateMyTableStyle(TableUtils.TableStyle.SLNormal);
            var table = new DatabaseServices.Table();
            if (stID == DatabaseServices.ObjectId.Null)
                table.TableStyle = db.Tablestyle;
            else
                table.TableStyle = stID;
            var startColumn = GroupEditorTableProps.FirstVisibleColIndex;
           
            var columnsCount = dataTable.Columns.Count - startColumn;

            // The caption row is 70 units high to hold the text rotated later. It is followed by
            // an 8-unit value row, plus a second one when grouped. The default row and column end
            // up last and are removed below.
            table.InsertRows(0, 70, 1);
            table.InsertRows(1, 8.0, 1);
            if (structuresAreGrouped)
            {
                table.InsertColumns(0, 15, columnsCount);
                table.InsertRows(2, 8.0, 1);
            }
            else
            {
                table.InsertColumns(0, 11, columnsCount);
            }
            table.DeleteColumns(table.Columns.Count - 1, 1);
            table.DeleteRows(table.Rows.Count - 1, 1);

            // This reads Rows[0], and Rows[1] when grouped, so the DataTable needs that many rows.
            for (var j = startColumn; j < dataTable.Columns.Count; j++)
            {
                table.Cells[0, j - startColumn].TextString = dataTable.Columns[j].Caption;
                table.Cells[1, j - startColumn].TextString = dataTable.Rows[0][j].ToString();
                if (structuresAreGrouped)
                    table.Cells[2, j - startColumn].TextString = dataTable.Rows[1][j].ToString();
            }

            // Deleted and detached rows are skipped. The second orderby becomes the primary key,
            // and because the ordering is stable, rows end up sorted by heading order and then by
            // part id within it. Groups then follow their first appearance.
            var rowGroupsQuery =
                from rowquery in dataTable.AsEnumerable()
                where rowquery.RowState == DataRowState.Unchanged ||
                      rowquery.RowState == DataRowState.Modified ||
                      rowquery.RowState == DataRowState.Added
                where rowquery.Field<string>(GroupEditorTableProps.RowTypeColName) == "data"
                orderby rowquery.Field<string>(GroupEditorTableProps.PartIdColName)
                orderby rowquery.Field<int>(GroupEditorTableProps.HeadingOrderColName)
                group rowquery by rowquery.Field<string>(GroupEditorTableProps.HeadingColName);

            // This is the first row after the header block: index 2, or 3 with the extra grouped
            // value row.
            var currentRow = 2;
            string font = FontUtils.GetCurrentFont();

            if (structuresAreGrouped)
                currentRow = 3;

            foreach (var rowGroup in rowGroupsQuery)
            {
                table.InsertRows(currentRow, 8.0, 1);
                currentRow++;
                table.InsertRows(currentRow, 8.0, 1);
                table.Cells[currentRow, 0].TextString = "{\\f" + font + "|b1;" + rowGroup.Key + "}";
                currentRow++;
                foreach (var row in rowGroup)
                {
                    table.InsertRows(currentRow, 8.0, 1);
                    for (var j = 0; j < table.Columns.Count; j++)
                    {
                        // The second-to-last column is set bold; with 8 columns that is index 6.
                        if ((j == (table.Columns.Count - 2)))
                            table.Cells[currentRow, j].TextString = "{\\f" + font + "|b1;" + row.ItemArray[j + startColumn].ToString() + "}";
                        else
                            table.Cells[currentRow, j].TextString = row.ItemArray[j + startColumn].ToString();
                    }
                    currentRow++;
                }
            }
            table.Columns[0].Width = 70;
            table.Columns[1].Width = 30;
            // The other columns keep the width set at insertion: 15 when grouped and 11 otherwise.
            table.Columns.Last().Width = 15;
            table.Rows[0].Style = "_HEADER";
            table.Rows[1].Style = "_DATA";
            table.Rows[1].Borders.Bottom.LineWeight = DatabaseServices.LineWeight.LineWeight050;
            if (structuresAreGrouped)
                table.Rows[2].Borders.Bottom.LineWeight = DatabaseServices.LineWeight.LineWeight050;
            // With 10 columns, the loop draws thin right borders on columns 2 to 5 in every row.
            if (table.Columns.Count > 6)
            {
                for (var j = 2; j < table.Columns.Count - 4; j++)
                {
                    for (var i = 0; i < table.Rows.Count; i++)
                    {
                        table.Cells[i, j].Borders.Right.LineWeight = DatabaseServices.LineWeight.LineWeight015;
                    }
                }
            }
            table.Columns[0].Alignment = DatabaseServices.CellAlignment.MiddleLeft;
            for (var j = 1; j < table.Columns.Count; j++)
            {
                // Only the caption row is rotated, and column 0 keeps horizontal text.
                table.SetTextRotation(0, j, DatabaseServices.RotationAngle.Degrees090);
            }
            TableUtils.DrawTable(table);
        }
    }
}
