/*
 * Turns a cable DataTable into an AutoCAD table, puts a three-row header above the generated rows,
 * and draws it. The header gives the mark column the full header height and splits the route into
 * start and end. It splits the cable group into by-project and by-fact halves, each with loc_,
 * quantity and length-in-metres subcolumns.
 */
using System.Data;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using QuaraVel.Resources;
using System.Linq;

namespace QuaraVel.Application.Plugin
{
    public class ListOfCablesReport
    {
        public void Draw(DataTable dataTable)
        {
            var table = TableUtils.CreateCadTableFromData(dataTable, false, false);
            // Widths are read per table column, so the data may have at most nine columns.
            int[] wigths = { 25, 60, 60, 20, 35, 16, 20, 35, 16 };
            for (int i = 0; i < table.Columns.Count; i++)
            {
                table.Columns[i].Width = wigths[i];
            }

            // Two rows of height 7.5 go in at the top and one row of height 20 at index 2. The
            // rows produced by CreateCadTableFromData therefore start at row 3.
            table.InsertRows(0, 7.5, 2);
            table.InsertRows(2, 20, 1);
            // Merges column 0 over rows 0–2 and route columns 1–2 in row 0. Row 0 columns 3–8 form
            // the cable group, split in row 1 into 3–5 and 6–8. Columns 1 and 2 each span rows
            // 1–2.
            table.MergeCells(CellRange.Create(table, 0, 0, 2, 0));
            table.MergeCells(CellRange.Create(table, 0, 1, 0, 2));
            table.MergeCells(CellRange.Create(table, 0, 3, 0, 8));
            table.MergeCells(CellRange.Create(table, 1, 3, 1, 5));
            table.MergeCells(CellRange.Create(table, 1, 6, 1, 8));
            table.MergeCells(CellRange.Create(table, 1, 1, 2, 1));
            table.MergeCells(CellRange.Create(table, 1, 2, 2, 2));

            table.Cells[0, 0].TextString = Res_Strings.loc_mark;
            table.Cells[0, 1].TextString = Res_Strings.loc_root;
            table.Cells[1, 1].TextString = Res_Strings.loc_start;
            table.Cells[1, 2].TextString = Res_Strings.loc_end;
            table.Cells[0, 3].TextString = Res_Strings.loc_cabel;
            table.Cells[1, 3].TextString = Res_Strings.loc_byProject;
            table.Cells[1, 6].TextString = Res_Strings.loc_byFact;
            table.Cells[2, 3].TextString = Res_Strings.loc_;
            table.Cells[2, 4].TextString = Res_Strings.loc_qty;
            table.Cells[2, 5].TextString = Res_Strings.loc_length + ", " + Res_Strings.units_meter;
            table.Cells[2, 6].TextString = Res_Strings.loc_;
            table.Cells[2, 7].TextString = Res_Strings.loc_qty;
            table.Cells[2, 8].TextString = Res_Strings.loc_length + ", " + Res_Strings.units_meter;

            table.Rows[0].Style = "_HEADER";
            table.Rows[1].Style = "_HEADER";
            table.Rows[2].Style = "_HEADER";
            table.Rows[3].Style = "_DATA";
            // A heavy line under the header and under the last row frames the data block.
            table.Rows[2].Borders.Bottom.LineWeight = LineWeight.LineWeight050;
            table.Rows[table.Rows.Count() - 1].Borders.Bottom.LineWeight = LineWeight.LineWeight050;

            // Data rows are left-aligned in every column except the last.
            for (int i = 3; i < table.Rows.Count; i++)
            {
                for (int j = 0; j < table.Columns.Count - 1; j++)
                {
                    table.Cells[i, j].Alignment = Autodesk.AutoCAD.DatabaseServices.CellAlignment.MiddleLeft;
                }
            }
            TableUtils.DrawTable(table);
        }
    }
}
