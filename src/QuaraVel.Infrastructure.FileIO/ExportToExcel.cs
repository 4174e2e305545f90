/*
 * Writes .xlsx workbooks with ClosedXML. There are four public exports, and each builds its own
 * workbook and saves it to the given path: a bill of materials, a grouped DataTable, a bill of
 * work, and a plain DataTable. For the bill of materials, FillBom lays out columns B–J by walking
 * the worksheet's active cell down one row at a time, calling FillBomRow for each DTO. FillPrices
 * can then make a second pass over the same sequence into columns L–O. FillPricelistRow skips rows
 * exactly as FillBomRow does, so each price lands on the row of its BOM item, and its cost formula
 * reads the BOM quantity column.
 */
using ClosedXML.Excel;
using QuaraVel.Core.Entities;
using QuaraVel.Resources;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace QuaraVel.Infrastructure.FileIO
{
    public class ExportToExcel
    {
        /// <summary>
        /// Sets up the BOM sheet with FillBom first and only then calls FillPrices. The price pass
        /// measures its borders from the rows the BOM pass has used, and its cost formula points at
        /// column H, which the BOM pass fills.
        /// </summary>
        public void BillOfMaterialsToExcel(string filename, IEnumerable<BomRowDTO> bom, bool writePrices = false)
        {
            var workbook = new XLWorkbook();

            var bomWS = workbook.Worksheets.Add(Res_Strings.BOM);
            // Must run before FillPrices, because FillPrices counts on the BOM rows and the
            // quantity column already being in place.
            FillBom(bom, bomWS);

            if (writePrices)
            {
                FillPrices(bom, bomWS);
            }            

            workbook.SaveAs(filename);
        }

        /// <summary>
        /// Writes the header into B2:J2, then writes one sheet row per DTO starting at row 3, and
        /// styles the table afterwards. The style ranges come from the last row and cell used, so
        /// they track however many rows the DTOs produced.
        /// </summary>
        private void FillBom(IEnumerable<BomRowDTO> bom, IXLWorksheet worksheet)
        {
            worksheet.Cell("B2").SetActive(true);

            // InsertData with a single inner array fills one row to the right, from B2 to J2.
            worksheet.ActiveCell.InsertData(new[] { new[] { Res_Strings.sp_position,
                                                      Res_Strings.sp_name,
                                                      Res_Strings.sp_type,
                                                      Res_Strings.sp_code,
                                                      Res_Strings.sp_manufacturer,
                                                      Res_Strings.sp_unit,
                                                      Res_Strings.sp_quantity,
                                                      Res_Strings.sp_weight,
                                                      Res_Strings.sp_note } });
            // The active cell acts as the cursor that FillBomRow reads and moves, so it has to
            // start on the first data row, B3.
            worksheet.ActiveCell.CellBelow().SetActive(true);

            foreach (var bomRowDTO in bom)
            {
                FillBomRow(worksheet, bomRowDTO);
            }

            // The range runs one row past the last used cell, so the frame also takes in a
            // trailing row.
            worksheet.Range(worksheet.Cell("B2"), worksheet.LastCellUsed().CellBelow()).Style.Border.OutsideBorder = XLBorderStyleValues.Medium;
            worksheet.Range(worksheet.Cell("B2"), worksheet.LastCellUsed().CellBelow()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;

            // With i from 2 to 9, each pass outlines two adjacent columns (i and i+1) from the
            // header to one row past the data. Every column boundary from B to J therefore ends up
            // medium, overriding the thin inner lines set above.
            for (int i = 2; i < 10; i++)
            {
                worksheet.Range(2, i, worksheet.LastRowUsed().RowNumber() + 1, i + 1).Style.Border.OutsideBorder = XLBorderStyleValues.Medium;
            }

            // Gives the header row B2:J2 its own medium frame so it stands apart from the body.
            worksheet.Range(2, 2, 2, 10).Style.Border.OutsideBorder = XLBorderStyleValues.Medium;

            // Форматирование области таблицы

            var writeRange = worksheet.Range(2, 2, worksheet.LastRowUsed().RowNumber(), 11);

            // Covers columns B–K, one column past the data, from the header down to the last used
            // row.
            writeRange.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            writeRange.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
            writeRange.Style.Alignment.WrapText = true;

            writeRange.Style.Font.FontSize = 12;
            writeRange.Style.Font.FontName = @"Times New Roman";

            // Изменение размеров ячеек

            worksheet.Row(2).Height = 70.7;

            // Columns A and K are narrow margins on either side of the table.
            worksheet.Column(1).Width = 1.86;
            worksheet.Column(2).Width = 10;
            worksheet.Column(3).Width = 69.43;
            worksheet.Column(4).Width = 31.57;
            worksheet.Column(5).Width = 18.14;
            worksheet.Column(6).Width = 23.57;
            worksheet.Column(7).Width = 10;
            worksheet.Column(8).Width = 10;
            worksheet.Column(9).Width = 12.715;
            worksheet.Column(10).Width = 20.86;
            worksheet.Column(11).Width = 1.86;

            // From row 3 down, the name column C is left-aligned, undoing the centring applied to
            // the whole block.
            worksheet.Range(3, 3, worksheet.LastRowUsed().RowNumber(), 3).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
        }

        /// <summary>
        /// Expects the active cell to be in column B of the next free row, and leaves it one row
        /// below the row it wrote. CellRight(n) counts from B, so offsets 0–8 map to columns B–J.
        /// </summary>
        private void FillBomRow(IXLWorksheet worksheet,
                                BomRowDTO bomRowDTO)
        {
            // Root and BoldRoot rows leave one blank row above them. FillPricelistRow repeats this
            // exact skip to keep the two passes in step.
            if (bomRowDTO.Style == RowStyle.Root || bomRowDTO.Style == RowStyle.BoldRoot)
            {
                worksheet.ActiveCell.CellBelow().SetActive(true);
            }

            worksheet.ActiveCell.CellRight(0).SetValue(bomRowDTO.Number);
            worksheet.ActiveCell.CellRight(1).SetValue(bomRowDTO.LongName);

            // Only Leaf rows carry type, code, supplier, unit, quantity, weight and note. Other
            // styles write just the number and name.
            if (bomRowDTO.Style == RowStyle.Leaf)
            {
                worksheet.ActiveCell.CellRight(2).SetValue(bomRowDTO.Id);
                worksheet.ActiveCell.CellRight(3).SetValue(bomRowDTO.Code);
                worksheet.ActiveCell.CellRight(4).SetValue(bomRowDTO.Supplier);
                worksheet.ActiveCell.CellRight(5).SetValue(bomRowDTO.Unit);
                // A zero quantity or weight leaves the cell empty rather than showing 0.
                if (bomRowDTO.Quantity != 0) worksheet.ActiveCell.CellRight(6).SetValue(bomRowDTO.Quantity);
                if (bomRowDTO.Weight != 0) worksheet.ActiveCell.CellRight(7).SetValue(bomRowDTO.Weight);
                worksheet.ActiveCell.CellRight(8).SetValue(bomRowDTO.Comment);
            }

            // Root makes the number and name bold and underlines the name. BoldRoot below makes
            // them bold only.
            if (bomRowDTO.Style == RowStyle.Root)
            {
                worksheet.ActiveCell.Style.Font.Bold = true;
                worksheet.ActiveCell.CellRight().Style.Font.Bold = true;
                worksheet.ActiveCell.CellRight().Style.Font.Underline = XLFontUnderlineValues.Single;
            }

            if (bomRowDTO.Style == RowStyle.BoldRoot)
            {
                worksheet.ActiveCell.Style.Font.Bold = true;
                worksheet.ActiveCell.CellRight().Style.Font.Bold = true;
            }

            // The note column J is left-aligned on every row, including rows where it stays empty.
            worksheet.ActiveCell.CellRight(8).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;

            worksheet.ActiveCell.CellBelow().SetActive(true);
        }

        /// <summary>
        /// Writes the price header into L2:O2 and then one row per DTO, in the same order and with
        /// the same skips as FillBom. It also collects the currency format used for the grand
        /// total. It must run after FillBom on the same sheet.
        /// </summary>
        private void FillPrices(IEnumerable<BomRowDTO> bom, IXLWorksheet worksheet)
        {
            worksheet.Cell("L2").SetActive(true);

            worksheet.ActiveCell.InsertData(new[] { new[] { Res_Strings.sp_price,
                                                      Res_Strings.sp_cost,
                                                      Res_Strings.sp_relevanceDate,
                                                      Res_Strings.sp_pricelistName} });
            worksheet.ActiveCell.CellBelow().SetActive(true);

            // Формат денежных единиц
            String currencyFormat = string.Empty;

            foreach (var bomRowDTO in bom)
            {
                string pricefmt = FillPricelistRow(worksheet, bomRowDTO);
                if (string.IsNullOrWhiteSpace(currencyFormat))
                {
                    currencyFormat = pricefmt;
                }
            }

            // LastCellUsed now includes the BOM columns as well, but the range starts at L2, so
            // this frame covers L onward to one row past the data.
            worksheet.Range(worksheet.Cell("L2"), worksheet.LastCellUsed().CellBelow()).Style.Border.OutsideBorder = XLBorderStyleValues.Medium;
            worksheet.Range(worksheet.Cell("L2"), worksheet.LastCellUsed().CellBelow()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;

            // With i from 12 to 14, each pass outlines a column pair from L:M to N:O, so every
            // boundary between the price columns is medium.
            for (int i = 12; i < 15; i++)
            {
                worksheet.Range(2, i, worksheet.LastRowUsed().RowNumber() + 1, i + 1).Style.Border.OutsideBorder = XLBorderStyleValues.Medium;
            }

            worksheet.Range(2, 12, 2, 15).Style.Border.OutsideBorder = XLBorderStyleValues.Medium;

            // Форматирование области таблицы

            var writeRange = worksheet.Range(2, 12, worksheet.LastRowUsed().RowNumber(), 15);

            writeRange.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            writeRange.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
            writeRange.Style.Alignment.WrapText = true;

            writeRange.Style.Font.FontSize = 12;
            writeRange.Style.Font.FontName = @"Times New Roman";

            // The price-list name column O is left-aligned from row 3 down.
            worksheet.Range(3, 15, worksheet.LastRowUsed().RowNumber(), 15).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;

            // Изменение размеров ячеек
            worksheet.Column(12).Width = 16;
            worksheet.Column(13).Width = 20;
            worksheet.Column(14).Width = 13;
            worksheet.Column(15).Width = 39.71;

            // Сумма в конце листа
            var cost = worksheet.Cell(worksheet.LastRowUsed().RowNumber() + 3, "L");
            cost.Value = Res_Strings.lop_sum + ":";
            cost.Style.Font.Bold = true;
            cost.Style.Font.FontSize = 14;
            cost.Style.Font.FontName = @"Times New Roman";
            // Sums the cost column M from row 3 to the last used row of the price block, so blank
            // rows and name-only rows add nothing. For example, with costs in M3 and M5 and the
            // block ending at row 5, the formula is SUM(M3:M5).
            cost.CellRight().FormulaA1 = $"SUM(M3:M{writeRange.LastRowUsed().RowNumber()})";
            cost.CellRight().Style.Font.Bold = true;
            cost.CellRight().Style.Font.FontSize = 14;
            cost.CellRight().Style.Font.FontName = @"Times New Roman";
            cost.CellRight().Style.NumberFormat.Format = currencyFormat;
        }

        /// <summary>
        /// Expects the active cell in column L of the current row and moves it down one row on
        /// exit. Row skipping matches FillBomRow so prices stay aligned. Returns the row's
        /// CurrencyFormat whatever its style, so FillPrices can pick up a format even from rows
        /// that write nothing.
        /// </summary>
        private string FillPricelistRow(IXLWorksheet ws, BomRowDTO bomRowDTO)
        {
            if (bomRowDTO.Style == RowStyle.Root || bomRowDTO.Style == RowStyle.BoldRoot)
            {
                ws.ActiveCell.CellBelow().SetActive(true);
            }

            if (bomRowDTO.Style == RowStyle.Leaf)
            {
                // A zero price writes nothing into the number columns. Only the price-list name
                // goes into O, in red, marking the item as unpriced.
                if (bomRowDTO.Price == decimal.Zero)
                {
                    ws.ActiveCell.CellRight().CellRight().CellRight().Value = bomRowDTO.PriceListName;
                    ws.ActiveCell.CellRight().CellRight().CellRight().Style.Font.FontColor = XLColor.Red;
                }
                else
                {
                    ws.ActiveCell.SetValue((double)bomRowDTO.Price);
                    ws.ActiveCell.Style.NumberFormat.Format = bomRowDTO.CurrencyFormat;
                    // Relative to column M, RC[-1] is L (the price) and RC[-5] is H (the BOM
                    // quantity), so cost equals price times quantity. When the quantity cell was
                    // left empty because it was zero, Excel treats it as 0 and the cost is 0.
                    ws.ActiveCell.CellRight().FormulaR1C1 = "RC[-1] * RC[-5]";
                    ws.ActiveCell.CellRight().Style.NumberFormat.Format = bomRowDTO.CurrencyFormat;
                    // A null date leaves column N empty. The name is still written into O.
                    if (bomRowDTO.PriceListDate != null)
                    {
                        ws.ActiveCell.CellRight().CellRight().Value = (DateTime)bomRowDTO.PriceListDate;
                    }
                    ws.ActiveCell.CellRight().CellRight().CellRight().Value = bomRowDTO.PriceListName;
                }
            }

            ws.ActiveCell.CellBelow().SetActive(true);

            return bomRowDTO.CurrencyFormat;
        }


        /// <summary>
        /// Copies the visible columns of the DataTable, from FirstVisibleColIndex onward, into
        /// sheet column 1 onward. Row 1 holds the captions, row 2 holds data row 0, and row 3 holds
        /// data row 1 when structures are grouped. After that come the "data" rows, listed under
        /// bold group headings. The table must have at least one row, or two when grouped, because
        /// those rows are read by index.
        /// </summary>
        public void ExportUPoleBOMToExcel(string fileName, DataTable dataTable, bool structuresAreGrouped)
        {
            var workbook = new XLWorkbook();

            var leaves = workbook.Worksheets.Add(Res_Strings.sp_BOM);

            // Column i of the table lands in sheet column i − FirstVisibleColIndex + 1. For
            // example, with FirstVisibleColIndex 3, table column 3 goes to column A.
            for (int i = GroupEditorTableProps.FirstVisibleColIndex; i < dataTable.Columns.Count; i++)
            {
                leaves.Cell(1, i - GroupEditorTableProps.FirstVisibleColIndex + 1).Value = dataTable.Columns[i].Caption;
                // Each value from the layout rows is written with an apostrophe in front.
                leaves.Cell(2, i - GroupEditorTableProps.FirstVisibleColIndex + 1).Value = $"'{dataTable.Rows[0][i]}";
                if (structuresAreGrouped) leaves.Cell(3, i - GroupEditorTableProps.FirstVisibleColIndex + 1).Value = $"'{dataTable.Rows[1][i]}";
            }

            // Deleted and Detached rows are excluded. The second OrderBy replaces the first as the
            // primary key, but LINQ sorting is stable, so rows end up ordered by heading order
            // with part id breaking ties. GroupBy keeps that order, both for the groups and for
            // the rows inside each group.
            var groups = dataTable.AsEnumerable()
                 .Where(r => r.RowState == DataRowState.Unchanged || r.RowState == DataRowState.Modified || r.RowState == DataRowState.Added)
                 .Where(r => r.Field<string>(GroupEditorTableProps.RowTypeColName) == "data")
                 .OrderBy(r => r.Field<string>(GroupEditorTableProps.PartIdColName))
                 .OrderBy(r => r.Field<int>(GroupEditorTableProps.HeadingOrderColName))
                 .GroupBy(r => r.Field<string>(GroupEditorTableProps.HeadingColName));

            // The first increment in the loop puts the first heading at row 5 (grouped) or row 4,
            // leaving one empty row under the layout rows.
            int row = structuresAreGrouped ? 4 : 3; //после строк с разметкой

            // Each group takes one row for its bold heading in column A, followed by one row per
            // data row.
            foreach (var group in groups)
            {
                row++;
                leaves.Cell(row, 1).Value = group.Key;
                leaves.Cell(row, 1).Style.Font.SetBold();
                row++;
                foreach (var r in group)
                {
                    for (int c = 0; c < dataTable.Columns.Count - GroupEditorTableProps.FirstVisibleColIndex; c++) // вывод данных по строке
                    {
                        var cellData = r.ItemArray[c + GroupEditorTableProps.FirstVisibleColIndex].ToString();
                        double number;
                        // TryParse uses the current culture. Text that parses is stored as a
                        // number, and anything else, including a DBNull converted to an empty
                        // string, is stored as text.
                        if (double.TryParse(cellData, out number))
                        {
                            leaves.Cell(row, c + 1).Value = number;
                        }
                        else
                        {
                            leaves.Cell(row, c + 1).Value = cellData;
                        }
                    }
                    row++;
                }
            }

            var usedRange = leaves.RangeUsed();

            // These ranges are all derived from the used area. There is one range for each of
            // header rows 1, 2 and 3, one for each of columns A and B over the full height, and
            // one for each of the last three used columns over the full height. There is also the
            // second-to-last column from row 3 down.
            var leftHeadersRange = leaves.Range(leaves.FirstCell(), leaves.FirstRow().LastCellUsed());
            var leftVmHeadersRange = leaves.Range(leaves.FirstCell().CellBelow(), leaves.FirstRow().LastCellUsed().CellBelow());
            var leftVmGroupHeadersRange = leaves.Range(leaves.FirstCell().CellBelow(2), leaves.FirstRow().LastCellUsed().CellBelow(2));
            var topHeadersRange = leaves.Range(leaves.FirstCell(), leaves.LastRowUsed().FirstCell());
            var topHrzHeadersRange = leaves.Range(leaves.FirstCell().CellRight(), leaves.LastRowUsed().FirstCell().CellRight());
            var topRightCornerRange = leaves.Range(leaves.FirstRow().LastCellUsed().CellLeft().CellLeft(), leaves.LastCellUsed().CellLeft().CellLeft());
            var bottomLeftCornerRange = leaves.Range(leaves.FirstRow().LastCellUsed().CellLeft(), leaves.LastCellUsed().CellLeft());
            var bottomUnitsRange = leaves.Range(leaves.FirstRow().LastCellUsed().CellLeft().CellBelow().CellBelow(), leaves.LastCellUsed().CellLeft());
            var bottomCornerRange = leaves.Range(leaves.FirstRow().LastCellUsed(), leaves.LastCellUsed());

            // The order of steps matters because later border assignments overwrite earlier ones
            // on shared edges. Thin inner lines are set first, then the medium frames.
            usedRange.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
            leftHeadersRange.Style.Border.OutsideBorder = XLBorderStyleValues.Medium;
            leftVmHeadersRange.Style.Border.OutsideBorder = XLBorderStyleValues.Medium;

            usedRange.Style.Border.OutsideBorder = XLBorderStyleValues.Medium;
            topHeadersRange.Style.Border.LeftBorder = XLBorderStyleValues.Medium;
            topHeadersRange.Style.Border.RightBorder = XLBorderStyleValues.Medium;
            topHrzHeadersRange.Style.Border.LeftBorder = XLBorderStyleValues.Medium;
            topHrzHeadersRange.Style.Border.RightBorder = XLBorderStyleValues.Medium;
            topRightCornerRange.Style.Border.OutsideBorder = XLBorderStyleValues.Medium;
            bottomLeftCornerRange.Style.Border.OutsideBorder = XLBorderStyleValues.Medium;
            bottomCornerRange.Style.Border.OutsideBorder = XLBorderStyleValues.Medium;

            if (structuresAreGrouped)
            {
                // Row 3 exists only in the grouped layout, so it is framed only then.
                leftVmGroupHeadersRange.Style.Border.OutsideBorder = XLBorderStyleValues.Medium;

                leftVmHeadersRange.Style.Alignment.WrapText = true;
            }

            bottomUnitsRange.Style.Font.SetBold();
            usedRange.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;

            // Header captions in row 1 are rotated 90 degrees and anchored to the bottom.
            leftHeadersRange.Style.Alignment.SetTextRotation(90);
            leftHeadersRange.Style.Alignment.Vertical = XLAlignmentVerticalValues.Bottom;
            leftHeadersRange.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center; // Можно изменить

            // These are the columns from C up to three columns before the last used one, meaning
            // the item columns between the two leading columns and the three trailing ones.
            var itemWidthColums = leaves.Columns
                (
                leaves.FirstCell().CellRight(2).Address.ColumnNumber,
                leaves.LastCellUsed().CellLeft(3).Address.ColumnNumber
                );

            if (structuresAreGrouped) itemWidthColums.Width = 10; else itemWidthColums.Width = 5;

            topHeadersRange.Style.Alignment.WrapText = true;
            topHrzHeadersRange.Style.Alignment.WrapText = true;

            leaves.Columns("A").Width = 60;
            leaves.Columns("B").Width = 20;

            workbook.SaveAs(fileName);
        }

        /// <summary>
        /// Lays out a bill of work from column B: a header in row 2, column numbers 1–7 in row 3,
        /// and items from row 4 on. worksCount predicts how many body rows the loop will use, and
        /// that count sizes the bordered area.
        /// </summary>
        public void BillOfWork(string fileName, List<BowRowDTO> works)
        {
            var workbook = new XLWorkbook();
            var ws = workbook.Worksheets.Add(Res_Strings.w_BillOfWork);
            int col = 2;
            int row = 2;
            // Root and BoldRoot each count as two rows, a blank spacer plus the heading. BoldItem
            // and Leaf each count as one.
            int worksCount = works.Count(r => r.Style == RowStyle.Root) * 2 +
                             works.Count(r => r.Style == RowStyle.BoldRoot) * 2 +
                             works.Count(r => r.Style == RowStyle.BoldItem) +
                             works.Count(r => r.Style == RowStyle.Leaf);

            ws.Column(col).Width = 7.86;
            ws.Column(col + 1).Width = 5.86;
            ws.Column(col + 2).Width = 59.57;
            ws.Column(col + 3).Width = 14.29;
            ws.Column(col + 4).Width = 16.86;
            ws.Column(col + 5).Width = 24.29;
            ws.Column(col + 6).Width = 59.57;
            ws.Row(row).Height = 30;
            ws.Cell(row, col).Value = Res_Strings.w_Num;
            ws.Cell(row, col + 1).Value = Res_Strings.w_Num2;
            ws.Cell(row, col + 2).Value = Res_Strings.w_Name2;
            ws.Cell(row, col + 3).Value = Res_Strings.w_Unit;
            ws.Cell(row, col + 4).Value = Res_Strings.w_Quantity;
            ws.Cell(row, col + 5).Value = Res_Strings.w_Code2;
            ws.Cell(row, col + 6).Value = Res_Strings.w_Description;
            // Row 3 numbers the seven columns from 1 to 7.
            for (int i = 0; i < 7; i++ )
            {
                ws.Cell(row + 1, col + i).Value = i + 1;
            }
            int workRow = row + 2;
            foreach(var work in works)
            {
                // Root and BoldRoot currently produce the same output: a blank row, then the
                // number and name in bold and underlined. Column col+1 is left empty on every body
                // row.
                if (work.Style == RowStyle.Root)
                {
                    workRow++;
                    var n = ws.Cell(workRow, col);
                    var t = ws.Cell(workRow, col + 2);
                    n.SetValue(work.Number);
                    t.Value = work.Name;
                    ws.Range(n, t).Style.Font.SetBold();
                    ws.Range(n, t).Style.Font.SetUnderline();
                    workRow++;
                }
                else if (work.Style == RowStyle.BoldRoot)
                {
                    workRow++;
                    var n = ws.Cell(workRow, col);
                    var t = ws.Cell(workRow, col + 2);
                    n.SetValue(work.Number);
                    t.Value = work.Name;
                    ws.Range(n, t).Style.Font.SetBold();
                    ws.Range(n, t).Style.Font.SetUnderline();
                    workRow++;
                }
                else if (work.Style == RowStyle.BoldItem)
                {
                    var n = ws.Cell(workRow, col);
                    var t = ws.Cell(workRow, col + 2);
                    n.SetValue(work.Number);
                    t.Value = work.Name;
                    ws.Range(n, t).Style.Font.SetBold();
                    workRow++;
                }
                else
                {
                    ws.Cell(workRow, col).SetValue(work.Number);
                    ws.Cell(workRow, col + 2).Value = work.Name;
                    ws.Cell(workRow, col + 3).Value = work.Unit;
                    ws.Cell(workRow, col + 4).Value = work.Quantity;
                    ws.Cell(workRow, col + 5).Value = work.Id;
                    ws.Cell(workRow, col + 6).Value = work.Comment;
                    workRow++;
                }
            }
            ws.Row(row).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            ws.Row(row + 1).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            ws.Column(col).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            ws.Column(col + 1).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            ws.Column(col + 3).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            ws.Column(col + 4).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            ws.Column(col + 5).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            // The range runs from the header row to row + worksCount + 1. For example, one Root
            // and two Leafs give worksCount 4, so rows 2–7 are bordered. Row 4 is the spacer, row
            // 5 the Root, and rows 6–7 the Leafs.
            var cRange = ws.Range(row, col, row + worksCount + 1, col + 6);
            cRange.Style.Alignment.WrapText = true;
            cRange.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
            cRange.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
            cRange.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
            workbook.SaveAs(fileName);
        }

        /// <summary>
        /// Dumps a DataTable as a styled Excel table with a frozen header row. It is the only
        /// export here that checks its arguments and disposes the workbook, through the using
        /// block.
        /// </summary>
        public void DataTableToExcel(string fileName, DataTable cablesTable)
        {
            if (string.IsNullOrWhiteSpace(fileName)) throw new ArgumentException("Имя файла не задано.", nameof(fileName));
            if (cablesTable == null) throw new ArgumentNullException(nameof(cablesTable));

            using (var wb = new XLWorkbook())
            {
                // имя листа = имя DataTable или "Export"
                string wsName = string.IsNullOrWhiteSpace(cablesTable.TableName) ? "Export" : cablesTable.TableName;
                IXLWorksheet ws = wb.Worksheets.Add(wsName);

                // вставляем таблицу с заголовками и даём Excel-таблицу (можно будет делать фильтры и т.д.)
                IXLTable xtable = ws.Cell(1, 1).InsertTable(cablesTable, true);
                xtable.Theme = XLTableTheme.TableStyleMedium2; // можно выбрать стиль

                ws.SheetView.FreezeRows(1); // фиксируем заголовок

                var usedRange = ws.RangeUsed();

                usedRange.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;

                usedRange.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                usedRange.Style.Border.OutsideBorder = XLBorderStyleValues.Medium;
                usedRange.Style.Font.FontName = @"Times New Roman";
                usedRange.Style.Font.FontSize = 12;

                ws.Row(1).Height = 35;                

                wb.SaveAs(fileName);
            }
        }
    }
}
