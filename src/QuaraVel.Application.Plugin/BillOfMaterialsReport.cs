/*
 * Builds a bill-of-materials AutoCAD table from row DTOs and hands it to TableUtils.DrawTable.
 * Draw sets the style, nine fixed-width columns and a caption row. It then walks the items in
 * order, inserting a blank spacer row before each Header or Group item and before the first item,
 * and lets FillBomRow write each item's cells. Last it styles the top rows and turns on breaking,
 * so a long table is split into fragments set side by side.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using QuaraVel.Core.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuaraVel.Application.Plugin
{
    public class BillOfMaterialsReport
    {
        public void Draw(IEnumerable<BomRowDTO> bom)
        {
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

            ObjectId styleId = TableUtils.CreateMyTableStyle(TableUtils.TableStyle.SLNormal);

            Table cadTable = new Table();
            // A null id means no style came back from TableUtils, so the drawing's current table
            // style is used.
            if (styleId == ObjectId.Null) cadTable.TableStyle = db.Tablestyle;
            else cadTable.TableStyle = styleId;


            //задаем ширину столбцов
            int[] widths = new int[] { 20, 130, 60, 35, 45, 20, 20, 25, 40 };
            // Captions must stay in the same order and count as widths, since the loop reads both
            // by one index.
            string[] headers =
            {
                Resources.Res_Strings.sp_position,
                Resources.Res_Strings.sp_name,
                Resources.Res_Strings.sp_type,
                Resources.Res_Strings.sp_code,
                Resources.Res_Strings.sp_manufacturer,
                Resources.Res_Strings.sp_unit,
                Resources.Res_Strings.sp_quantity,
                Resources.Res_Strings.sp_weight,
                Resources.Res_Strings.sp_note
            };

            //создаем заголовок таблицы и 9 столбцов и 1 строку

            cadTable.InsertRows(0, 25, 1);
            for (int i = 0; i < widths.Length; i++)
            {
                cadTable.InsertColumns(i, widths[i], 1);
                cadTable.Cells[0, i].TextString = headers[i];
            }
            // The inserts at the front pushed the new Table's own starting column and row to the
            // end; deleting them leaves the nine captioned columns and row 0 only.
            cadTable.DeleteColumns(cadTable.Columns.Count() - 1, 1);
            cadTable.DeleteRows(cadTable.Rows.Count() - 1, 1);

            /*
             * Чтобы не вызывать перенос - ширина столбца должна быть больше чем ширина контента
             * высоту надо ставить фиксированную чтобы таблица правильно рисовалась после переноса 
             * и условимся что все высоты по минимуму должны быть одинаковы
             */

            int curRowNum = 0;
            string fontInTemplate = FontUtils.GetCurrentFont();
            // Example: the first item puts a spacer at row 1 and its cells at row 2; a plain item
            // after it lands at row 3, while a Group item gets a spacer at 3 and its cells at 4.
            foreach (var bomRowDTO in bom)
            {
                // Comparing with bom.First() gives the first item a spacer whatever its style, so
                // a non-empty sequence always has a spacer at row 1.
                if (bomRowDTO.Style == RowStyle.Header || bomRowDTO.Style == RowStyle.Group || bomRowDTO == bom.First()) 
                { 
                    curRowNum ++;
                    cadTable.InsertRows(curRowNum, 8, 1);
                    cadTable.Rows[curRowNum].Style = "_DATA";
                }
                curRowNum++;
                cadTable.InsertRows(curRowNum, 8, 1);
                cadTable.Rows[curRowNum].Style = "_DATA";
                FillBomRow(cadTable, bomRowDTO, curRowNum , fontInTemplate);
            }

            // Row 0 holds the captions. Three rows exist only when there was at least one item;
            // then row 1, the first spacer, gets header style with a 0.15 mm line below, and row
            // 2, the first item, gets data style with its name left-aligned.
            cadTable.Rows[0].Style = "_TITLE";
            if (cadTable.Rows.Count() >= 3)
            {
                cadTable.Rows[1].Style = "_HEADER";
                cadTable.Rows[2].Style = "_DATA";
                cadTable.Cells[2, 1].Alignment = CellAlignment.MiddleLeft;
                cadTable.Rows[1].Borders.Bottom.LineWeight = LineWeight.LineWeight015;
            }

            // Fragments flow to the right 25 units apart, each repeating the top label rows, with
            // 230 set as the break height at index 0.
            cadTable.BreakEnabled = true;
            cadTable.BreakFlowDirection = TableBreakFlowDirection.Right;
            cadTable.SetBreakSpacing(25);
            cadTable.BreakOptions = TableBreakOptions.EnableBreaking | TableBreakOptions.RepeatTopLabels | TableBreakOptions.AllowManualHeights;
            cadTable.SetBreakHeight(0, 230);
            TableUtils.DrawTable(cadTable);
        }

        /// <summary>
        /// Header rows are bold and underlined and Group rows only bold, through the \f font code
        /// with bold set and the \L inline text code, and both fill just the number and name columns. Other rows fill all
        /// nine columns.
        /// </summary>
        private void FillBomRow(Table cadTable, BomRowDTO bomRowDTO, int curRowNumber, string font)
        {
            if(bomRowDTO.Style == RowStyle.Header)
            {
                cadTable.Cells[curRowNumber, 0].TextString = "{\\f" + font + "|b1;" + bomRowDTO.Number + "}";
                // The braces keep the bold font switch inside this cell, and \l closes the
                // underline that \L opens around the name.
                cadTable.Cells[curRowNumber, 1].TextString = "{\\f" + font + "|b1;\\L" + bomRowDTO.LongName + "\\l}";
                cadTable.Cells[curRowNumber, 1].Alignment = CellAlignment.MiddleLeft;
            }
            else if (bomRowDTO.Style == RowStyle.Group)
            {
                cadTable.Cells[curRowNumber, 0].TextString = "{\\f" + font + "|b1;" + bomRowDTO.Number + "}";
                cadTable.Cells[curRowNumber, 1].TextString = "{\\f" + font + "|b1;" + bomRowDTO.LongName + "}";
                cadTable.Cells[curRowNumber, 1].Alignment = CellAlignment.MiddleLeft;
            }
            else
            {
                // Plain rows carry no inline codes, so they show in the _DATA cell style's own
                // font.
                cadTable.Cells[curRowNumber, 0].TextString = bomRowDTO.Number;
                cadTable.Cells[curRowNumber, 1].TextString = bomRowDTO.LongName;
                cadTable.Cells[curRowNumber, 1].Alignment = CellAlignment.MiddleLeft;
                cadTable.Cells[curRowNumber, 2].TextString = bomRowDTO.Id;
                cadTable.Cells[curRowNumber, 3].TextString = bomRowDTO.Code;
                cadTable.Cells[curRowNumber, 4].TextString = bomRowDTO.Supplier;
                cadTable.Cells[curRowNumber, 5].TextString = bomRowDTO.Unit;
                cadTable.Cells[curRowNumber, 6].TextString = bomRowDTO.QuantityToString;
                cadTable.Cells[curRowNumber, 7].TextString = bomRowDTO.WeightToString;
                cadTable.Cells[curRowNumber, 8].TextString = bomRowDTO.Comment;
                cadTable.Cells[curRowNumber, 8].Alignment = CellAlignment.MiddleLeft;
            }
        }
    }
}
