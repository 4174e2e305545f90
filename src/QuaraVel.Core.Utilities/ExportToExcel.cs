/*
 * Writes three kinds of Excel workbooks with ClosedXML: a bill of materials with an optional price
 * block, a grouped table taken from a DataTable, and a bill of work. The bill of materials uses
 * the worksheet's active cell as a write cursor. FillBom and FillPrices walk the same rows in the
 * same order and skip the same blank rows, so each row's prices in columns L..O sit beside its
 * materials in B..J. The other two exports track row positions with explicit counters and then
 * style ranges worked out from the used area. Each public method builds a new workbook and saves
 * it to the given path as its last step.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ClosedXML.Excel;
using QuaraVel.Core.Entities;
using QuaraVel.Resources;

namespace QuaraVel.Core.Utilities
{
    /// <summary>
    /// Has no fields, so the methods share only the workbook that is passed between the private
    /// helpers.
    /// </summary>
    public class ExportToExcel
    {
        /// <summary>
        /// Записывает спецификацию в файл excel с расширением .xlsx
        /// </summary>
        public void BillOfMaterialsToExcel(string filename, IEnumerable<BomRowDTO> bom, bool writePrices = false)
        {
            var wb = new XLWorkbook();
            var worksheet = wb.Worksheets.Add(Res_Strings.BOM);
            // FillBom must run before FillPrices, because the price pass relies on the rows
            // FillBom laid out. Each pass enumerates bom once, so bom must yield the same rows in
            // the same order both times.
            FillBom(bom, worksheet);

            if (writePrices)
            {
                FillPrices(bom, worksheet);
            }

            wb.SaveAs(filename);
        }

        private void FillBom(IEnumerable<BomRowDTO> bom, IXLWorksheet worksheet)
        {
            // Writes the header in row 2 starting at column B, which leaves column A and row 1 as
            // margins.
            worksheet.Cell("B2").SetActive(true);
            worksheet.ActiveCell.InsertData(new[]
                {
                    new[]
                        {
                            Res_Strings.sp_position, Res_Strings.sp_name, Res_Strings.sp_type, Res_Strings.sp_code,
                            Res_Strings.sp_manufacturer, Res_Strings.sp_unit, Res_Strings.sp_quantity,
                            Res_Strings.sp_weight,
                            Res_Strings.sp_note
                        }
                });
            // Moves the cursor to B3, where the first data row (or the blank row before it) goes.
            worksheet.ActiveCell.CellBelow().SetActive(true);
            foreach (var bomRowDTO in bom)
            {
                FillBomRow(worksheet, bomRowDTO);
            }

            // CellBelow extends the bordered block one row past the last used cell.
            worksheet.Range(worksheet.Cell("B2"), worksheet.LastCellUsed().CellBelow()).Style.Border.OutsideBorder =
                XLBorderStyleValues.Medium;

            worksheet.Range(worksheet.Cell("B2"), worksheet.LastCellUsed().CellBelow()).Style.Border.InsideBorder =
                XLBorderStyleValues.Thin;

            // Outlines each adjacent column pair (i=2 gives B:C, and so on up to i=9, which gives
            // I:J). Together these make every column boundary from B to J a medium line, replacing
            // the thin inside borders set just above.
            for (var i = 2; i < 10; i++)
            {
                worksheet.Range(2, i, worksheet.LastRowUsed().RowNumber() + 1, i + 1).Style.Border.OutsideBorder =
                    XLBorderStyleValues.Medium;
            }

            // Outlines the header row B2:J2 so it is separated from the data by a medium line.
            worksheet.Range(2, 2, 2, 10).Style.Border.OutsideBorder = XLBorderStyleValues.Medium;

            // Alignment and font cover B..K down to the last used row. K is the narrow right-hand
            // margin column.
            var excelRange = worksheet.Range(2, 2, worksheet.LastRowUsed().RowNumber(), 11);
            excelRange.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            excelRange.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
            excelRange.Style.Alignment.WrapText = true;
            excelRange.Style.Font.FontSize = 12;
            excelRange.Style.Font.FontName = "Times New Roman";

            worksheet.Row(2).Height = 70.7;

            // Columns A and K are narrow margins; the widths of B..J follow the nine header fields
            // in order.
            worksheet.Column(1).Width = 1.86;
            worksheet.Column(2).Width = 10.0;
            worksheet.Column(3).Width = 69.43;
            worksheet.Column(4).Width = 31.57;
            worksheet.Column(5).Width = 18.14;
            worksheet.Column(6).Width = 23.57;
            worksheet.Column(7).Width = 10.0;
            worksheet.Column(8).Width = 10.0;
            worksheet.Column(9).Width = 12.715;
            worksheet.Column(10).Width = 20.86;
            worksheet.Column(11).Width = 1.86;

            // Left-aligns the names in column C from row 3 down, overriding the centering above;
            // the C2 header stays centered.
            worksheet.Range(3, 3, worksheet.LastRowUsed().RowNumber(), 3).Style.Alignment.Horizontal =
                XLAlignmentHorizontalValues.Left;
        }

        /// <summary>
        /// Writes one row at the cursor and leaves the cursor on the next row. An empty row comes
        /// before each Folder or Structure row: with the cursor at B5, a Folder row is written to
        /// row 6 and the cursor ends at B7. FillPricelistRow repeats the same skip so that the two
        /// passes stay aligned.
        /// </summary>
        private void FillBomRow(IXLWorksheet worksheet, BomRowDTO bomRowDTO)
        {
            if (bomRowDTO.Style == BomRowDTO.Styles.Folder || bomRowDTO.Style == BomRowDTO.Styles.Structure)
            {
                worksheet.ActiveCell.CellBelow().SetActive(true);
            }

            // Fills B..J with nine values in header order. The quantity lands in column H, which
            // the cost formula in FillPricelistRow reads.
            worksheet.ActiveCell.InsertData(new[]
                {
                    new[]
                        {
                            bomRowDTO.Number, bomRowDTO.LongName, bomRowDTO.Id, bomRowDTO.Code,
                            bomRowDTO.Supplier, bomRowDTO.Unit, bomRowDTO.QuantityToString,
                            bomRowDTO.WeightToString, bomRowDTO.Comment
                        }
                });
            // Folder rows get a bold position (B) and a bold, underlined name (C). Structure rows
            // get bold only, and other styles stay plain.
            if (bomRowDTO.Style == BomRowDTO.Styles.Folder)
            {
                worksheet.ActiveCell.Style.Font.Bold = true;
                worksheet.ActiveCell.CellRight().Style.Font.Bold = true;
                worksheet.ActiveCell.CellRight().Style.Font.SetUnderline();
            }

            if (bomRowDTO.Style == BomRowDTO.Styles.Structure)
            {
                worksheet.ActiveCell.Style.Font.Bold = true;
                worksheet.ActiveCell.CellRight().Style.Font.Bold = true;
            }

            worksheet.ActiveCell.CellBelow().SetActive(true);
        }

        /// <summary>
        /// Writes the price block in L..O starting at L2, beside the rows FillBom wrote, then adds
        /// a total below it.
        /// </summary>
        private void FillPrices(IEnumerable<BomRowDTO> bom, IXLWorksheet worksheet)
        {
            worksheet.Cell("L2").SetActive(true);
            worksheet.ActiveCell.InsertData(new[]
                {
                    new[] { Res_Strings.sp_price, Res_Strings.sp_cost, Res_Strings.sp_relevanceDate, Res_Strings.sp_pricelistName }
                });
            worksheet.ActiveCell.CellBelow().SetActive(true);

            // Stays empty until some row returns a non-blank currency format. If no row does, the
            // total cell gets an empty number format.
            var currencyFormat = string.Empty;
            foreach (var bomRowDTO in bom)
            {
                var content = FillPricelistRow(worksheet, bomRowDTO);
                if (string.IsNullOrWhiteSpace(currencyFormat))
                {
                    // берем формат для итоговой стоимости 
                    // первая попавшаяся строка - считаем, что во всей спецификации валюта прайса единая
                    currencyFormat = content;
                }
            }

            worksheet.Range(worksheet.Cell("L2"), worksheet.LastCellUsed().CellBelow()).Style.Border.OutsideBorder =
                XLBorderStyleValues.Medium;

            worksheet.Range(worksheet.Cell("L2"), worksheet.LastCellUsed().CellBelow()).Style.Border.InsideBorder =
                XLBorderStyleValues.Thin;

            // Uses the same pairwise outlining as FillBom (i=12 gives L:M, 13 gives M:N, 14 gives
            // N:O), so each column boundary in L..O is medium.
            for (var i = 12; i < 15; i++)
            {
                worksheet.Range(2, i, worksheet.LastRowUsed().RowNumber() + 1, i + 1).Style.Border.OutsideBorder =
                    XLBorderStyleValues.Medium;
            }

            worksheet.Range(2, 12, 2, 15).Style.Border.OutsideBorder = XLBorderStyleValues.Medium;

            var excelRange = worksheet.Range(2, 12, worksheet.LastRowUsed().RowNumber(), 15);
            excelRange.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            excelRange.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
            excelRange.Style.Alignment.WrapText = true;
            excelRange.Style.Font.FontSize = 12;
            excelRange.Style.Font.FontName = "Times New Roman";

            // Left-aligns the price list names in column O from row 3 down.
            worksheet.Range(3, 15, worksheet.LastRowUsed().RowNumber(), 15).Style.Alignment.Horizontal =
                XLAlignmentHorizontalValues.Left;

            worksheet.Column(12).Width = 16;
            worksheet.Column(13).Width = 20;
            worksheet.Column(14).Width = 13;
            worksheet.Column(15).Width = 39.71;

            // Puts the total two blank rows below the last used row: if that row is 20, the label
            // goes in L23 and the formula in M23.
            var sumCell = worksheet.Cell(worksheet.LastRowUsed().RowNumber() + 3, "L");
            sumCell.Value = Res_Strings.lop_sum + ":";
            sumCell.Style.Font.Bold = true;
            sumCell.Style.Font.FontSize = 14;
            sumCell.Style.Font.FontName = "Times New Roman";

            // Sums cost column M from row 3 down to the last used row of excelRange. The formula's
            // own cell lies below that span.
            sumCell.CellRight().FormulaA1 = string.Format("SUM(M3:M{0})", excelRange.LastRowUsed().RowNumber());
            sumCell.CellRight().Style.Font.Bold = true;
            sumCell.CellRight().Style.Font.FontSize = 14;
            sumCell.CellRight().Style.Font.FontName = "Times New Roman";
            sumCell.CellRight().Style.NumberFormat.Format = currencyFormat;
        }

        /// <summary>
        /// Moves the cursor exactly as FillBomRow does: a blank row before Folder and Structure
        /// rows, then one step down after every row. Only Part rows receive price data. Returns the
        /// row's CurrencyFormat for every style, including rows that write nothing.
        /// </summary>
        private string FillPricelistRow(IXLWorksheet ws, BomRowDTO bomRowDTO)
        {
            if (bomRowDTO.Style == BomRowDTO.Styles.Folder || bomRowDTO.Style == BomRowDTO.Styles.Structure)
            {
                ws.ActiveCell.CellBelow().SetActive(true);
            }

            if (bomRowDTO.Style == BomRowDTO.Styles.Part)
            {
                // L..N stay empty in this case, so such parts add nothing to the SUM total.
                if (bomRowDTO.Price == decimal.Zero)
                {
                    // товар есть в спецификации, но отсутствует в выбранных прайсах
                    // выделяем цвет строки прайса красным
                    ws.ActiveCell.CellRight().CellRight().CellRight().Value = bomRowDTO.PriceListName;
                    ws.ActiveCell.CellRight().CellRight().CellRight().Style.Font.FontColor = XLColor.Red;
                }
                else
                {
                    ws.ActiveCell.SetValue<decimal>(bomRowDTO.Price);
                    ws.ActiveCell.Style.NumberFormat.Format = bomRowDTO.CurrencyFormat;
                    // R1C1 offsets are counted from M: RC[-1] is the price in L and RC[-5] is
                    // column H, the quantity FillBom wrote. So cost = price × quantity; for
                    // example, a price of 12.5 and a quantity of 4 give 50.
                    ws.ActiveCell.CellRight().FormulaR1C1 = "RC[-1] * RC[-5]";
                    ws.ActiveCell.CellRight().Style.NumberFormat.Format = bomRowDTO.CurrencyFormat;
                    ws.ActiveCell.CellRight().CellRight().Value = bomRowDTO.PriceListDate;
                    ws.ActiveCell.CellRight().CellRight().CellRight().Value = bomRowDTO.PriceListName;
                }
            }

            ws.ActiveCell.CellBelow().SetActive(true);

            return bomRowDTO.CurrencyFormat;
        }
        
        
        /// <summary>
        /// Copies the table's visible columns into sheet columns starting at A. Row 1 holds the
        /// captions and row 2 holds one header row of the table; the grouped data rows follow from
        /// row 4.
        /// </summary>
        public void ExportUPoleBOMToExcel(string fileName, DataTable dataTable, bool structuresAreGrouped)
        {
            var wb = new XLWorkbook();
            var ws = wb.Worksheets.Add(Res_Strings.sp_BOM);
            // Selects which table row fills sheet row 2: index 1 when structures are grouped,
            // otherwise index 0.
            var headerIndex = structuresAreGrouped ? 1 : 0;

            for (var i = GroupEditorTableProps.FirstVisibleColIndex; i < dataTable.Columns.Count; i++)
            {
                // Shifts indices so the first visible table column maps to sheet column 1. With
                // FirstVisibleColIndex 3, for example, table column 5 goes to column C.
                ws.Cell(1, i - GroupEditorTableProps.FirstVisibleColIndex + 1).Value = dataTable.Columns[i].Caption;
                ws.Cell(2, i - GroupEditorTableProps.FirstVisibleColIndex + 1).Value =
                    dataTable.Rows[headerIndex][i].ToString();
            }

            // Keeps rows in the Unchanged, Modified or Added state whose row-type column is
            // "data". The second OrderBy becomes the primary key; because OrderBy is a stable
            // sort, rows end up ordered by heading order and then by part id. GroupBy keeps groups
            // in the order their first row appears.
            var rowsGroupedByHeading = dataTable.AsEnumerable().Where(r =>
                                                                      r.RowState == DataRowState.Unchanged ||
                                                                      r.RowState == DataRowState.Modified ||
                                                                      r.RowState == DataRowState.Added).Where(r =>
                                                                                                              r.Field
                                                                                                               <string>(
                                                                                                                   GroupEditorTableProps
                                                                                                                       .RowTypeColName) ==
                                                                                                              "data")
                .OrderBy(r => r.Field<string>(GroupEditorTableProps.PartIdColName))
                .OrderBy(r => r.Field<int>(GroupEditorTableProps.HeadingOrderColName))
                .GroupBy(r => r.Field<string>(GroupEditorTableProps.HeadingColName));

            // Serves as the row cursor. It is incremented before each heading, so row 3 stays
            // blank and the first heading lands in row 4.
            var zeroLvlGroupStartIndex = 3;

            // Each group writes a bold heading in column A and then its rows. The increment before
            // the next heading leaves one blank row between groups: a two-row group uses rows
            // 4..6, and the next heading goes in row 8.
            foreach (var group in rowsGroupedByHeading)
            {
                zeroLvlGroupStartIndex++;
                ws.Cell(zeroLvlGroupStartIndex, 1).Value = group.Key;
                ws.Cell(zeroLvlGroupStartIndex, 1).Style.Font.SetBold();
                zeroLvlGroupStartIndex++;

                foreach (var groupItem in group)
                {
                    for (var i = 0; i < dataTable.Columns.Count - GroupEditorTableProps.FirstVisibleColIndex; i++)
                    {
                        var value = groupItem.ItemArray[i + GroupEditorTableProps.FirstVisibleColIndex]
                            .ToString();
                        double length;
                        // Stores values that parse as double under the current culture as numbers;
                        // everything else is stored as text.
                        if (double.TryParse(value, out length))
                        {
                            ws.Cell(zeroLvlGroupStartIndex, i + 1).Value = length;
                        }
                        else
                        {
                            ws.Cell(zeroLvlGroupStartIndex, i + 1).Value = value;
                        }
                    }
                    zeroLvlGroupStartIndex++;
                }
            }

            // The ranges below are worked out from row 1's last used cell and from the last used
            // cell of the sheet. For a table that reaches column J with last row 30, columns is
            // H1:H30, setcolumns is I1:I30, importantRows is I3:I30 and totalRow is J1:J30.
            var usedRange = ws.RangeUsed();
            var columnsHeaderCombined =
                ws.Range(ws.FirstCell(), ws.FirstRow().LastCellUsed());
            var columnsHeader =
                ws.Range(ws.FirstCell().CellBelow(), ws.FirstRow().LastCellUsed().CellBelow());
            var leftPartOfColumnsHeader = ws.Range(ws.FirstCell(), ws.LastRowUsed().FirstCell());
            var secondColumnOfColumnsHeader =
                    ws.Range(ws.FirstCell().CellRight(),
                              ws.LastRowUsed().FirstCell().CellRight());
            var columns = ws.Range(ws.FirstRow().LastCellUsed().CellLeft().CellLeft(),
                                   ws.LastCellUsed().CellLeft().CellLeft());
            var setcolumns = ws.Range(ws.FirstRow().LastCellUsed().CellLeft(),
                                      ws.LastCellUsed().CellLeft());
            var importantRows = ws.Range(ws.FirstRow().LastCellUsed().CellLeft().CellBelow().CellBelow(), ws.LastCellUsed().CellLeft());
            var totalRow = ws.Range(ws.FirstRow().LastCellUsed(), ws.LastCellUsed());


            // Thin inside borders are set first, so the medium outlines that follow override the
            // shared edges.
            usedRange.Style.Border.InsideBorder = XLBorderStyleValues.Thin;

            columnsHeaderCombined.Style.Border.OutsideBorder = XLBorderStyleValues.Medium;
            columnsHeader.Style.Border.OutsideBorder = XLBorderStyleValues.Medium;
            usedRange.Style.Border.OutsideBorder = XLBorderStyleValues.Medium;

            leftPartOfColumnsHeader.Style.Border.LeftBorder = XLBorderStyleValues.Medium;
            leftPartOfColumnsHeader.Style.Border.RightBorder = XLBorderStyleValues.Medium;
            secondColumnOfColumnsHeader.Style.Border.LeftBorder = XLBorderStyleValues.Medium;
            secondColumnOfColumnsHeader.Style.Border.RightBorder = XLBorderStyleValues.Medium;

            columns.Style.Border.OutsideBorder = XLBorderStyleValues.Medium;
            setcolumns.Style.Border.OutsideBorder = XLBorderStyleValues.Medium;

            totalRow.Style.Border.OutsideBorder = XLBorderStyleValues.Medium;

            importantRows.Style.Font.SetBold();

            usedRange.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
            // Rotates the row 1 captions to read vertically and anchors them at the bottom of each
            // cell.
            columnsHeaderCombined.Style.Alignment.SetTextRotation(90);
            columnsHeaderCombined.Style.Alignment.Vertical = XLAlignmentVerticalValues.Bottom;
            columnsHeaderCombined.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;

            // Auto-fits widths to 5..15 first. Columns A and B then get fixed widths that replace
            // the fitted ones, so this order matters.
            ws.Columns().AdjustToContents(5, 15);
            leftPartOfColumnsHeader.Style.Alignment.WrapText = true;
            secondColumnOfColumnsHeader.Style.Alignment.WrapText = true;

            ws.Columns("A").Width = 60;
            ws.Columns("B").Width = 20;

            wb.SaveAs(fileName);
        }

        /// <summary>
        /// Выгружает ведомость работ в Excel.
        /// </summary>
        public void BillOfWork(string fileName, List<WorkDTO> works)
        {
            // Lays out the bill of work in columns B..H from row 2: a header row, a row numbering
            // the seven columns, then each heading followed by its works.
            var wb = new XLWorkbook();
            var ws = wb.Worksheets.Add(Res_Strings.w_BillOfWork);

            int startColumn = 2;
            int startRow = 2;

            // Counts the rows the body needs: one per work plus two per distinct heading (a blank
            // row and the heading row). For example, 5 works under 2 headings give 9. This value
            // sizes the styled range r1.
            var maxRows = works.Count
                + (works.GroupBy(n => n.HeadingName).Count()
                * 2);

            // Задаем ширину колонок
            ws.Column(startColumn).Width = 7.86;
            ws.Column(startColumn + 1).Width = 5.86;
            ws.Column(startColumn + 2).Width = 59.57;
            ws.Column(startColumn + 3).Width = 14.29;
            ws.Column(startColumn + 4).Width = 16.86;
            ws.Column(startColumn + 5).Width = 24.29;
            ws.Column(startColumn + 6).Width = 59.57;

            // Шапка
            ws.Row(startRow).Height = 30;

            ws.Cell(startRow, startColumn).Value = Res_Strings.w_Num;
            ws.Cell(startRow, startColumn + 1).Value = Res_Strings.w_Num2;
            ws.Cell(startRow, startColumn + 2).Value = Res_Strings.w_Name2;
            ws.Cell(startRow, startColumn + 3).Value = Res_Strings.w_Unit;
            ws.Cell(startRow, startColumn + 4).Value = Res_Strings.w_Quantity;
            ws.Cell(startRow, startColumn + 5).Value = Res_Strings.w_Code2;
            ws.Cell(startRow, startColumn + 6).Value = Res_Strings.w_Description;
            
            // Numbers the seven columns 1 to 7 in row 3.
            for (int i = 0; i < 7; ++i)
            {
                ws.Cell(startRow + 1, startColumn + i).Value  = i + 1;
            }
            
            // As in ExportUPoleBOMToExcel, the stable second OrderBy sorts by HeadingOrder and
            // breaks ties by Work.Id. Groups follow the first appearance of each heading name.
            var worksGrouping = works.OrderBy(n => n.Work.Id).OrderBy(n => n.HeadingOrder).GroupBy(n => n.HeadingName);

            // Starts the body at row 4. The increment at the top of each group leaves a blank row
            // before every heading, so the first heading is in row 5.
            int currentRow = startRow + 2;
            int outerCounter = 1;
            int innerCounter = 1;

            foreach (var group in worksGrouping)
            {
                // Выводим заголовок
                currentRow++;
                var headRange =
                    ws.Range(ws.Cell(currentRow, startColumn), ws.Cell(currentRow, startColumn + 2));
                // Each heading row shows the group number in B and the heading name in D, with
                // B..D in bold.
                ws.Cell(currentRow, startColumn).Value = outerCounter;
                headRange.Style.Font.Bold = true;
                ws.Cell(currentRow, startColumn + 2).Value = group.Key;

                // Выводим тело категории
                currentRow++;
                innerCounter = 1;
                foreach (var work in group.AsEnumerable())
                {
                    // Numbers each work by its group and its position inside the group, for
                    // example 2.3 for the third work under the second heading. Column C stays
                    // blank in body rows.
                    ws.Cell(currentRow, startColumn).SetValue(string.Format(@"{0}.{1}", outerCounter, innerCounter));
                    ws.Cell(currentRow, startColumn + 2).Value = work.Work.Name;
                    ws.Cell(currentRow, startColumn + 3).Value = work.Work.Unit;
                    ws.Cell(currentRow, startColumn + 4).Value = work.Work.Quantity;
                    ws.Cell(currentRow, startColumn + 5).Value = work.Work.Id;
                    currentRow++;
                    innerCounter++;
                }
                outerCounter++;
            }

            // Centers the header row and the numbering row, plus the whole of columns B, C, E, F
            // and G; D and H keep their default alignment.
            ws.Row(startRow).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            ws.Row(startRow+1).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;

            ws.Column(startColumn).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            ws.Column(startColumn + 1).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            ws.Column(startColumn + 3).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            ws.Column(startColumn + 4).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            ws.Column(startColumn + 5).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            
            // Spans the header, the numbering row and all maxRows body rows. With maxRows 9 that
            // is rows 2..12: blank rows 4 and 9, headings in 5 and 10, and the last work in row 12
            // when the first heading has three works.
            var r1 = ws.Range(startRow, startColumn, startRow + maxRows + 1, startColumn + 6);
            
            r1.Style.Alignment.WrapText = true;
            r1.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;

            r1.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
            r1.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
            
            wb.SaveAs(fileName);
        }
    }
}
