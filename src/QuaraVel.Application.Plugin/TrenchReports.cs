/*
 * Builds two AutoCAD tables from DataTables and passes each to TableUtils.DrawTable.
 * ListOfTrenchesReport lays out one row per trench under a two-row header. It adds a totals row
 * whose sums are rounded through IRounding and draws heavier borders around the data block.
 * TrenchesWorksReport builds a four-column table with fixed widths and a single header row.
 * Captions come from Res_Strings, and rows use the _HEADER and _DATA cell styles.
 */
using System.Data;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using QuaraVel.Resources;
using QuaraVel.Core.Entities;
using System;


namespace QuaraVel.Application.Plugin
{
    public class ListOfTrenchesReport
    {
        /// <summary>
        /// Columns 0 and 1 of dataTable are the position and the segment; every column from index 2
        /// on is a numeric trench-type column that is summed and listed under the shared type
        /// caption.
        /// </summary>
        public void Draw(DataTable dataTable, IRounding rounding)
        {
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            ObjectId tableStyleId = TableUtils.CreateMyTableStyle(TableUtils.TableStyle.SLNormal);
            Table tr = new Table();
            // Falls back to the database's current table style when the custom style id comes back
            // null.
            if (tableStyleId == ObjectId.Null)
            {
                tr.TableStyle = db.Tablestyle;
            }
            else
            {
                tr.TableStyle = tableStyleId;
            }
            // After inserting rows of height 8 and the columns, the code deletes the last column
            // and the last row. This leaves dataTable.Rows.Count by dataTable.Columns.Count cells,
            // given a new table that starts with one default row and one default column.
            tr.InsertRows(0, 8, dataTable.Rows.Count);
            for (int i = 0; i < dataTable.Columns.Count; i++)
            {
                double columnWidth;
                // The position column is 10 wide, the segment column 60, and each type column 15.
                // For example, five data columns give the widths 10, 60, 15, 15, 15.
                if (i == 0)
                {
                    columnWidth = 10;
                }
                else if (i == 1)
                {
                    columnWidth = 60;
                }
                else
                {
                    columnWidth = 15;
                }
                tr.InsertColumns(i, columnWidth, 1);
            }
            tr.DeleteColumns(tr.Columns.Count() - 1, 1);
            tr.DeleteRows(tr.Rows.Count() - 1, 1);
            for (int i = 0; i < tr.Rows.Count; i++)
            {
                for (int j = 0; j < tr.Columns.Count; j++)
                {
                    var text = dataTable.Rows[i].ItemArray[j].ToString();
                    tr.Cells[i, j].TextString = text;
                }
            }
            tr.InsertRows(tr.Rows.Count(), 8, 1);
            tr.Cells[tr.Rows.Count() - 1, 1].TextString = Res_Strings.tr_sum_by_type;
            // Totals start at column 2; column 1 of the new last row carries the caption. Cells
            // that are DBNull read as null through Field<double?> and are skipped.
            for (int j = 2; j < dataTable.Columns.Count; j++)
            {
                double sumCol = 0;
                foreach (var row in dataTable.Rows.Cast<DataRow>())
                {
                    if (row.Field<double?>(j) != null)
                    {
                        sumCol = sumCol + row.Field<double>(j);
                    }
                }
                tr.Cells[tr.Rows.Count() - 1, j].TextString = rounding.Round(sumCol).ToString();
            }
            // Two header rows are inserted at the top, shifting the data down by two. The first
            // two columns merge vertically across both header rows. The type caption spans row 0
            // over all type columns, and row 1 carries each type column's name.
            tr.InsertRows(0, 8, 2);
            tr.MergeCells(CellRange.Create(tr, 0, 0, 1, 0));
            tr.MergeCells(CellRange.Create(tr, 0, 1, 1, 1));
            tr.MergeCells(CellRange.Create(tr, 0, 2, 0, tr.Columns.Count - 1));
            tr.Cells[0, 0].TextString = Res_Strings.sp_position;
            tr.Cells[0, 1].TextString = Res_Strings.tr_segment_num;
            tr.Cells[0, 2].TextString = Res_Strings.tr_type;

            for (int j = 2; j < tr.Columns.Count; j++)
            {
                tr.Cells[1, j].TextString = dataTable.Columns[j].ColumnName;
            }
            for (int i = 0; i < tr.Rows.Count(); i++)
            {
                if (i == 0 || i == 1)
                {
                    tr.Rows[i].Style = "_HEADER";
                }
                else
                {
                    tr.Rows[i].Style = "_DATA";
                }
            }
            // Lines of 0.50 mm separate the header from the data and frame the totals row.
            tr.Rows[1].Borders.Bottom.LineWeight = LineWeight.LineWeight050;
            tr.Rows.Last().Borders.Top.LineWeight = LineWeight.LineWeight050;
            tr.Rows.Last().Borders.Bottom.LineWeight = LineWeight.LineWeight050;
            // From row 2 down, the segment column is left-aligned, including the totals caption.
            for (int i = 2; i < tr.Rows.Count; i++)
            {
                tr.Cells[i, 1].Alignment = CellAlignment.MiddleLeft;
            }
            TableUtils.DrawTable(tr);
        }
    }
    public class TrenchesWorksReport
    {
        /// <summary>
        /// Expects exactly four data columns: position, work description, unit and quantity.
        /// columnsWidth has four entries, so a table with more columns makes the width loop throw
        /// IndexOutOfRangeException.
        /// </summary>
        public void Draw(DataTable dataTable)
        {
            Table tr = TableUtils.CreateCadTableFromData(dataTable,
                false, false, styleName: TableUtils.TableStyle.SLNormal);
            int[] columnsWidth = new[] { 15, 65, 10, 25 };
            for (int i = 0; i < tr.Columns.Count; i++)
            {
                tr.Columns[i].Width = columnsWidth[i];
            }
            // A single header row of height 15 goes on top, so the data starts at row 1.
            tr.InsertRows(0, 8, 1);
            tr.Cells[0, 0].TextString = Res_Strings.sp_position;
            tr.Cells[0, 1].TextString = Res_Strings.sp_works;
            tr.Cells[0, 2].TextString = Res_Strings.sp_unit2;
            tr.Cells[0, 3].TextString = Res_Strings.sp_quantity2;
            tr.Rows[0].Style = "_HEADER";
            tr.Rows[1].Style = "_DATA";
            tr.Rows[0].Height = 15;
            // A heavy bottom border closes the last data row.
            tr.Rows[tr.Rows.Count() - 1].Borders.Bottom.LineWeight = LineWeight.LineWeight050;
            for (int i = 1; i < tr.Rows.Count; i++)
            {
                tr.Cells[i, 1].Alignment = CellAlignment.MiddleLeft;
            }
            TableUtils.DrawTable(tr);
        }
    }
}
