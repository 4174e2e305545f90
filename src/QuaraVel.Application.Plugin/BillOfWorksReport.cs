/*
 * Builds a bill-of-works AutoCAD table of five columns from row DTOs and hands it to
 * TableUtils.DrawTable. Draw creates the caption row, then adds rows for each item by its style:
 * Header and Group items get a blank spacer row and a bold underlined row, NonePricedWithCode
 * items get one bold row, and all others get a plain row across all five columns. It then styles
 * the first two rows and sets breaking as the materials report does.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using QuaraVel.Core.Entities;
using System.Collections.Generic;
using System.Linq;

namespace QuaraVel.Application.Plugin
{
    public class BillOfWorksReport
    {
        public void Draw(List<BowRowDTO> workDTOs)
        {
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

            ObjectId styleId = TableUtils.CreateMyTableStyle(TableUtils.TableStyle.SLNormal);

            Table cadTable = new Table();
            if (styleId == ObjectId.Null) cadTable.TableStyle = db.Tablestyle;
            else cadTable.TableStyle = styleId;
            // Captions are read by the same index as these widths, so both arrays must keep five
            // entries in step; the caption row is 15 high and item rows are 8.
            int[] widths = new int[] { 15, 95, 25, 15, 35};
            string[] headers =
            {
                Resources.Res_Strings.w_Num,
                Resources.Res_Strings.w_Name2,
                Resources.Res_Strings.w_Unit,
                Resources.Res_Strings.w_Quantity,
                Resources.Res_Strings.w_Code2
            };
            //создаем заголовок таблицы и 5 столбцов и 1 строку
            cadTable.InsertRows(0, 15, 1);
            for (int i = 0; i < widths.Length; i++)
            {
                cadTable.InsertColumns(i, widths[i], 1);
                cadTable.Cells[0, i].TextString = headers[i];
            }
            // The inserts at the front pushed the new Table's starting column and row to the end;
            // deleting them leaves the five captioned columns and row 0.
            cadTable.DeleteColumns(cadTable.Columns.Count() - 1, 1);
            cadTable.DeleteRows(cadTable.Rows.Count() - 1, 1);

            /*
             * Чтобы не вызывать перенос - ширина столбца должна быть больше чем ширина контента
             * высоту надо ставить фиксированную чтобы таблица правильно рисовалась после переноса 
             * и условимся что все высоты по минимуму должны быть одинаковы
             */
            int curRowNum = 0;
            string font = FontUtils.GetCurrentFont();
            // Example: a Header first item gives a spacer at row 1 and its text at row 2; a plain
            // item after it takes row 3.
            foreach (var workDTO in workDTOs)
            {
                // The Header and Group branches are the same: only number and name are written,
                // both bold, with the name underlined and left-aligned.
                if (workDTO.Style == RowStyle.Header)
                {
                    curRowNum++;
                    cadTable.InsertRows(curRowNum, 8, 1);
                    curRowNum++;
                    cadTable.InsertRows(curRowNum, 8, 1);
                    cadTable.Cells[curRowNum, 0].TextString = "{\\f" + font + "|b1;" + workDTO.Number + "}";
                    cadTable.Cells[curRowNum, 1].TextString = "{\\f" + font + "|b1;\\L" + workDTO.Name + "\\l}";
                    cadTable.Cells[curRowNum, 1].Alignment = CellAlignment.MiddleLeft;
                }
                else if (workDTO.Style == RowStyle.Group)
                {
                    curRowNum++;
                    cadTable.InsertRows(curRowNum, 8, 1);
                    curRowNum++;
                    cadTable.InsertRows(curRowNum, 8, 1);
                    cadTable.Cells[curRowNum, 0].TextString = "{\\f" + font + "|b1;" + workDTO.Number + "}";
                    cadTable.Cells[curRowNum, 1].TextString = "{\\f" + font + "|b1;\\L" + workDTO.Name + "\\l}";
                    cadTable.Cells[curRowNum, 1].Alignment = CellAlignment.MiddleLeft;
                }
                else if(workDTO.Style == RowStyle.NonePricedWithCode)
                {
                    // NonePricedWithCode gets no spacer and no underline, only a bold number and
                    // name.
                    curRowNum++;
                    cadTable.InsertRows(curRowNum, 8, 1);
                    cadTable.Cells[curRowNum, 0].TextString = "{\\f" + font + "|b1;" + workDTO.Number + "}"; 
                    cadTable.Cells[curRowNum, 1].TextString = "{\\f" + font + "|b1;" + workDTO.Name + "}";
                    cadTable.Cells[curRowNum, 1].Alignment = CellAlignment.MiddleLeft;
                }
                else
                {
                    curRowNum++;
                    cadTable.InsertRows(curRowNum, 8, 1);
                    // Null strings become empty so each cell gets a value; Quantity is written
                    // through its ToString.
                    cadTable.Cells[curRowNum, 0].TextString = workDTO.Number ?? string.Empty;
                    cadTable.Cells[curRowNum, 1].TextString = workDTO.Name ?? string.Empty;
                    cadTable.Cells[curRowNum, 1].Alignment = CellAlignment.MiddleLeft;
                    cadTable.Cells[curRowNum, 2].TextString = workDTO.Unit ?? string.Empty;
                    cadTable.Cells[curRowNum, 3].TextString = workDTO.Quantity.ToString();
                    cadTable.Cells[curRowNum, 4].TextString = workDTO.Id ?? string.Empty;
                }
            }
            // This table has no title row: row 0, the captions, gets header style and row 1 gets
            // data style, and the block is skipped when there are no items.
            if (cadTable.Rows.Count >= 2)
            {
                cadTable.Rows[0].Style = "_HEADER";
                cadTable.Rows[1].Style = "_DATA";
            }
            // Same breaking as the materials report: fragments flow right 25 units apart, repeat
            // the top label rows, and 230 is the break height at index 0.
            cadTable.BreakEnabled = true;
            cadTable.BreakFlowDirection = TableBreakFlowDirection.Right;
            cadTable.SetBreakSpacing(25);
            cadTable.BreakOptions = TableBreakOptions.EnableBreaking | TableBreakOptions.RepeatTopLabels | TableBreakOptions.AllowManualHeights;
            cadTable.SetBreakHeight(0, 230);
            TableUtils.DrawTable(cadTable);
        }
    }
}
