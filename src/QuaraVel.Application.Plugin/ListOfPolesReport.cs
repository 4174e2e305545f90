/*
 * Draws each DataTable as its own AutoCAD table, with row 0 styled as the title, row 1 as the
 * header and the rest as data. Rows whose last cell is empty become section headings: they are
 * merged across all columns, centred and given heavy top and bottom borders. Other rows are
 * left-aligned except in the last column.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace QuaraVel.Application.Plugin
{
    public class ListOfPolesReport
    {
        /// <summary>
        /// Tables are drawn in list order, each by its own DrawTable call.
        /// </summary>
        public void Draw(List<DataTable> tables)
        {
            foreach (var dt in tables)
            {
                Draw(dt);
            }
        }
        public void Draw(DataTable dataTable)
        {
            var table = TableUtils.CreateCadTableFromData(dataTable, true, true);
            // Widths are read per table column, so the data may have at most six columns.
            int[] wigths = { 30, 40, 30, 40, 30, 15 };
            for (int i = 0; i < table.Columns.Count; i++)
            {
                table.Columns[i].Width = wigths[i];
            }

            table.Rows[0].Style = "_TITLE";
            table.Rows[1].Style = "_HEADER";
            table.Rows[2].Style = "_DATA";
            
            table.Rows[1].Height = 15;
            table.Rows[0].Borders.Bottom.LineWeight = LineWeight.LineWeight050;
            table.Rows[1].Borders.Bottom.LineWeight = LineWeight.LineWeight050;
            // Heavy borders above and below the last row close the table.
            table.Rows[table.Rows.Count() - 1].Borders.Top.LineWeight = LineWeight.LineWeight050;
            table.Rows[table.Rows.Count() - 1].Borders.Bottom.LineWeight = LineWeight.LineWeight050;
            for (int i = 2; i < table.Rows.Count; i++) //вторая строчка - шапка
            {
                var rowCommentValue = table.Cells[i, table.Columns.Count-1].Value;
                // Null or an empty string counts as empty; a whitespace-only value keeps the row
                // as ordinary data.
                if (rowCommentValue == null || rowCommentValue.ToString() == string.Empty)
                {
                    table.MergeCells(CellRange.Create(table, i, 0, i ,table.Columns.Count - 1));
                    table.Rows[i].Borders.Top.LineWeight = LineWeight.LineWeight050;
                    table.Rows[i].Borders.Bottom.LineWeight = LineWeight.LineWeight050;
                    table.SetAlignment(i, 0, CellAlignment.MiddleCenter);
                }
                else
                {
                    for (int j = 0; j < table.Columns.Count - 1; j++)
                    {
                        table.Cells[i, j].Alignment = Autodesk.AutoCAD.DatabaseServices.CellAlignment.MiddleLeft;
                    }
                }
            }
            TableUtils.DrawTable(table);
        }
    }
}
