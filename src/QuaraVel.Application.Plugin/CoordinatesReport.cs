/*
 * Turns a DataTable into a styled AutoCAD table through TableUtils and draws it, setting column
 * widths, row styles, heavy borders and right alignment of two columns.
 */
using System;
using System.Data;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace QuaraVel.Application.Plugin
{
    public class CoordinatesReport
    {
        public void Draw(DataTable dataTable)
        {
            Table cadTable = TableUtils.CreateCadTableFromData(dataTable, true, true, TableUtils.TableStyle.SLNormal);
            int[] widths = new int[] { 20, 30, 30, 30, 30 };

            // widths holds five entries, so the created table must have no more than five columns.
            for (int i = 0; i < cadTable.Columns.Count; i++)
            {
                cadTable.Columns[i].Width = widths[i];
            }
            // Rows 0 to 2 are styled directly, so the table needs at least three rows; 0.5 mm
            // lines go under row 1 and under the last row.
            cadTable.Rows[0].Style = "_TITLE";
            cadTable.Rows[1].Style = "_HEADER";
            cadTable.Rows[2].Style = "_DATA";
            cadTable.Rows[1].Borders.Bottom.LineWeight = LineWeight.LineWeight050;
            cadTable.Rows[cadTable.Rows.Count() - 1].Borders.Bottom.LineWeight = LineWeight.LineWeight050;

            for (int i = 2; i < cadTable.Rows.Count(); i++)
            {
                cadTable.Cells[i, 2].Alignment = CellAlignment.MiddleRight;
                cadTable.Cells[i, 3].Alignment = CellAlignment.MiddleRight;
            }

            TableUtils.DrawTable(cadTable);
        }
    }
}
