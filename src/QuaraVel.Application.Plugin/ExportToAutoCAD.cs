/*
 * Builds AutoCAD tables from bill-of-materials lists and DataTables and places them in the active
 * drawing at a point the user picks. BillOfMaterialsToCad and each public Draw method first get or
 * create the "LEP_Specification" table style through CreateMyTableStyle. Each then builds an
 * in-memory Table by inserting rows and columns, fills cell text (with MText bold and underline
 * codes where needed) and assigns the "_TITLE", "_HEADER" and "_DATA" row styles. DrawTable keeps
 * a UCS-transformed clone in tempCadTable, which MyInputMonitor draws under the cursor; once a
 * point is picked, the real table is positioned, laid out and appended to the current space in one
 * transaction. Several methods share CreateCadTableFromData, which lays out an optional title row,
 * an optional caption row and then the data rows.
 */
namespace QuaraVel.Application.Plugin
{
	using Autodesk.AutoCAD.ApplicationServices;
	using Autodesk.AutoCAD.DatabaseServices;
	using Autodesk.AutoCAD.EditorInput;
	using Autodesk.AutoCAD.GraphicsInterface;
	using Autodesk.AutoCAD.Runtime;
	using QuaraVel.Core.Entities;
	using QuaraVel.Infrastructure.Repositories;
	using QuaraVel.Resources;
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;


	/// <summary>
	/// Exports line design data to AutoCAD tables.
	/// </summary>
	public class ExportToAutoCAD
	{
		/// <summary>
		/// Supplies the preferences whose culture DrawBOMFor1SelectedPole applies while it reads
		/// resource strings; dal is used only to order heading groups in DrawSupportsSpecification,
		/// and cadUtils only to convert the picked point from UCS to WCS in DrawTable.
		/// </summary>
		private readonly IPreferencesRepository preferencesRepository;

		#region Variables

		/// <summary>
		/// The DAL.
		/// </summary>
		private readonly DAL dal;

		/// <summary>
		/// The cadUtils
		/// </summary>
		private readonly CADUtils cadUtils;

		/// <summary>
		/// Temporary CAD-table object.
		/// </summary>
		private Table tempCadTable;

		#endregion Variables

		public ExportToAutoCAD(IPreferencesRepository preferencesRepository, DAL dal, CADUtils cadUtils)
		{
			this.preferencesRepository = preferencesRepository;
			this.dal = dal;
			this.cadUtils = cadUtils;
		}

		/// <summary>
		/// Draws a nine-column bill of materials whose first row carries the column names, then one
		/// row per BOM entry, with a blank spacer row before every section row, every pole row and
		/// the first entry. Example: Section A, item x, item y, Pole P, item z gives row 0 names, 1
		/// blank, 2 A, 3 x, 4 y, 5 blank, 6 P, 7 z.
		/// </summary>
		public void BillOfMaterialsToCad(IEnumerable<BomRowDTO> bom)
		{
			var current = Application.DocumentManager.MdiActiveDocument.Database;

			// The drawing's current table style is used only if no style id comes back.
			ObjectId myTableStyleId = CreateMyTableStyle();
			var cadTable = new Table();

			if (myTableStyleId == ObjectId.Null)
			{
				cadTable.TableStyle = current.Tablestyle;
			}
			else
			{
				cadTable.TableStyle = myTableStyleId;
			}

			// Widths pair by index with the nine column names below; FillBomRow writes into
			// columns 0 to 8, so both arrays must keep nine entries in this order.
			var colWidthMediumPositions = new[] { 20, 130, 60, 35, 45, 20, 20, 25, 40 };

			var colNamesMediumPositions = new[]
			{
				Res_Strings.sp_position,
				Res_Strings.sp_name,
				Res_Strings.sp_type,
				Res_Strings.sp_code,
				Res_Strings.sp_manufacturer,
				Res_Strings.sp_unit,
				Res_Strings.sp_quantity,
				Res_Strings.sp_weight,
				Res_Strings.sp_note
			};

			// Row 0, 25 units high, receives the column names; each InsertColumns call inserts at
			// index i, so the columns keep array order.
			cadTable.InsertRows(0, 25, 1);

			for (int i = 0; i < colWidthMediumPositions.Length; i++)
			{
				cadTable.InsertColumns(i, colWidthMediumPositions[i], 1);
				cadTable.Cells[0, i].TextString = colNamesMediumPositions[i];
			}

			// Removes the column and row left after the inserted ones, leaving nine columns and
			// only the names row before any BOM rows are added.
			cadTable.DeleteColumns(cadTable.Columns.Count() - 1, 1);
			cadTable.DeleteRows(cadTable.Rows.Count() - 1, 1);

			// count is always the index of the last inserted row, so each insert at count lands
			// just below the previous one.
			int count = 0;

			string font = this.GetCurrentFont();

			foreach (var row in bom)
			{
				// row == bom.First() compares against the first entry by reference and enumerates
				// bom again on every pass; it puts a spacer above the first entry even when that
				// entry is a plain item.
				if (row.Style == BomRowDTO.Styles.Section || row.Style == BomRowDTO.Styles.Pole || row == bom.First())
				{
					count++;
					cadTable.InsertRows(count, 8, 1);
					cadTable.Rows[count].Style = "_DATA";
				}

				count++;
				cadTable.InsertRows(count, 8, 1);
				cadTable.Rows[count].Style = "_DATA";

				this.FillBomRow(cadTable, row, count, font);
			}

			// The names row gets the title style; row 1, the first spacer, gets the header style
			// and a thin bottom border, and row 2 the data style. The count check keeps an empty
			// BOM, which leaves only row 0, from indexing rows 1 and 2.
			cadTable.Rows[0].Style = "_TITLE";
			if (cadTable.Rows.Count() > 2)
			{
				cadTable.Rows[1].Style = "_HEADER";
				cadTable.Rows[2].Style = "_DATA";
				cadTable.Cells[2, 1].Alignment = CellAlignment.MiddleLeft;
				cadTable.Rows[1].Borders.Bottom.LineWeight = LineWeight.LineWeight015;
			}

			// A tall table is split into fragments 230 units high, laid out to the right with 25
			// units between them, and the top row is repeated on each fragment.
			cadTable.BreakEnabled = true;
			cadTable.BreakFlowDirection = TableBreakFlowDirection.Right;
			cadTable.SetBreakSpacing(25);
			cadTable.BreakOptions = TableBreakOptions.EnableBreaking | TableBreakOptions.RepeatTopLabels |
				TableBreakOptions.AllowManualHeights;
			cadTable.SetBreakHeight(0, 230);

			this.DrawTable(cadTable);
		}

		/// <summary>
		/// Writes one BOM entry into row curRowNumber. Section and pole rows fill only the number
		/// and name columns, wrapped in the MText codes \B...\b for bold and, for sections, also
		/// \L...\l for underline. Other rows fill all nine columns as plain text. The name column
		/// is left-aligned in every case.
		/// </summary>
		private void FillBomRow(Table cadTable, BomRowDTO bomRowDTO, int curRowNumber, string font)
		{
			if (bomRowDTO.Style == BomRowDTO.Styles.Section)
			{
				cadTable.Cells[curRowNumber, 0].TextString = @"\B" + bomRowDTO.Number + @"\b";
				cadTable.Cells[curRowNumber, 1].TextString = @"\B\L" + bomRowDTO.LongName + @"\l\b";
				cadTable.Cells[curRowNumber, 1].Alignment = CellAlignment.MiddleLeft;
			}
			else if (bomRowDTO.Style == BomRowDTO.Styles.Pole)
			{
				cadTable.Cells[curRowNumber, 0].TextString = @"\B" + bomRowDTO.Number + @"\b";
				cadTable.Cells[curRowNumber, 1].TextString = @"\B" + bomRowDTO.LongName + @"\b";
				cadTable.Cells[curRowNumber, 1].Alignment = CellAlignment.MiddleLeft;
			}
			else
			{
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
			}
		}

		/// <summary>
		/// Draws a six-column parts list for one pole. Parts are sorted by Number and grouped by
		/// HeadingName, and the groups follow the order of their first part because GroupBy keeps
		/// source order. Each group adds a blank row, a bold heading row in column 1 and one row
		/// per part, so two groups of three parts fill rows 1 to 10 under the names row.
		/// </summary>
		public void DrawBOMFor1SelectedPole(List<PartForBomDwgDTO> bom)
		{
			// Switches the thread's UI culture to the preferred culture so the Res_Strings
			// headings resolve in that language; the saved culture is put back after DrawTable
			// returns.
			var ci = System.Threading.Thread.CurrentThread.CurrentUICulture;
			System.Threading.Thread.CurrentThread.CurrentUICulture = this.preferencesRepository.GetPreferences().Culture;

			var current = Application.DocumentManager.MdiActiveDocument.Database;

			ObjectId myTableStyleId = CreateMyTableStyle();
			var cadTable = new Table();

			if (myTableStyleId == ObjectId.Null)
			{
				cadTable.TableStyle = current.Tablestyle;
			}
			else
			{
				cadTable.TableStyle = myTableStyleId;
			}

			int[] colWidthMediumPositions = { 15, 60, 65, 10, 15, 20 };

			var colNamesMediumPositions = new[]
			{
				Res_Strings.sp_position,
				Res_Strings.sp_nameShort1,
				Res_Strings.sp_name1,
				Res_Strings.sp_quantity,
				Res_Strings.sp_weight,
				Res_Strings.sp_note
			};

			// Row 0 is 15 units high and holds the column names.
			cadTable.InsertRows(0, 15, 1);

			for (int i = 0; i < colWidthMediumPositions.Count(); i++)
			{
				cadTable.InsertColumns(i, colWidthMediumPositions[i], 1);
				cadTable.Cells[0, i].TextString = colNamesMediumPositions[i];
			}

			cadTable.DeleteColumns(cadTable.Columns.Count() - 1, 1);
			cadTable.DeleteRows(cadTable.Rows.Count() - 1, 1);

			int count = 0;

			foreach (var group in bom.OrderBy(n => n.Number).GroupBy(n => n.HeadingName))
			{
				count++;
				cadTable.InsertRows(count, 8, 1);
				count++;
				cadTable.InsertRows(count, 8, 1);
				cadTable.Cells[count, 1].TextString = @"\B" + group.Key + @"\b";
				cadTable.Cells[count, 1].Alignment = CellAlignment.MiddleLeft;
				foreach (var partForBomDwgDto in group)
				{
					count++;
					cadTable.InsertRows(count, 8, 1);
					cadTable.Cells[count, 0].TextString = partForBomDwgDto.Number.ToString();
					cadTable.Cells[count, 1].TextString = partForBomDwgDto.Id;
					cadTable.Cells[count, 2].TextString = partForBomDwgDto.LongName;
					cadTable.Cells[count, 2].Alignment = CellAlignment.MiddleLeft;
					cadTable.Cells[count, 3].TextString = partForBomDwgDto.Quantity.ToString();
					// A zero weight leaves the cell empty instead of printing 0.
					cadTable.Cells[count, 4].TextString = partForBomDwgDto.Weight == 0 ? string.Empty : partForBomDwgDto.Weight.ToString();
					cadTable.Cells[count, 5].TextString = partForBomDwgDto.Comment;
				}
			}

			// With an empty list the table has only the names row, so this styling is skipped.
			if (cadTable.Rows.Count() >= 2)
			{
				cadTable.Rows[0].Style = "_HEADER";
				cadTable.Rows[1].Style = "_DATA";
			}

			this.DrawTable(cadTable);

			System.Threading.Thread.CurrentThread.CurrentUICulture = ci;
		}

		/// <summary>
		/// Draws a specification whose columns mirror the DataTable's columns from index 2 on, so
		/// data column i lands in table column i - 2. Row 0 holds the captions and row 1 the values
		/// of the DataTable's first row. Below them come heading groups, each a blank row, a bold
		/// heading row and one row per item.
		/// </summary>
		public void DrawSupportsSpecification(DataTable dataTable)
		{
			var current = Application.DocumentManager.MdiActiveDocument.Database;

			ObjectId myTableStyleId = CreateMyTableStyle();
			var cadTable = new Table();

			if (myTableStyleId == ObjectId.Null)
			{
				cadTable.TableStyle = current.Tablestyle;
			}
			else
			{
				cadTable.TableStyle = myTableStyleId;
			}

			// Row 0 is 70 units high to fit the rotated captions and row 1 is 8 units. Columns are
			// 11 units wide and number two fewer than the DataTable's, so a ten-column DataTable
			// gives eight.
			cadTable.InsertRows(0, 70, 1);
			cadTable.InsertRows(1, 8, 1);
			cadTable.InsertColumns(0, 11, dataTable.Columns.Count - 2);

			cadTable.DeleteColumns(cadTable.Columns.Count() - 1, 1);
			cadTable.DeleteRows(cadTable.Rows.Count() - 1, 1);

			for (var i = 2; i < dataTable.Columns.Count; i++)
			{
				cadTable.Cells[0, i - 2].TextString = dataTable.Columns[i].Caption;
				// Reads dataTable.Rows[0], so the DataTable must have at least one row.
				cadTable.Cells[1, i - 2].TextString = dataTable.Rows[0][i].ToString();
			}

			// Keeps rows that are unchanged, modified or added, leaving out deleted and detached
			// ones, and drops rows whose heading is "numbers". The rest are sorted by item_name,
			// grouped by heading, and the groups are ordered by the position dal.GetHeaderOrder
			// gives each heading.
			var grouping = dataTable.AsEnumerable().Where(w => (w.RowState == DataRowState.Unchanged
				|| w.RowState == DataRowState.Modified
				|| w.RowState == DataRowState.Added)
				 && w.Field<string>("heading") != "numbers")
				 .OrderBy(w => w.Field<string>("item_name"))
				 .GroupBy(w => w.Field<string>("heading"))
				 .OrderBy(newGroup => this.dal.GetHeaderOrder(newGroup.Key));

			// Rows 0 and 1 are already filled, so body rows start at index 2. Each InsertRows at
			// headingCount appends at the bottom, because the index always equals the current row
			// count.
			var headingCount = 2;
			foreach (var row in grouping)
			{
				cadTable.InsertRows(headingCount, 8, 1);
				headingCount++;
				cadTable.InsertRows(headingCount, 8, 1);
				cadTable.Cells[headingCount, 0].TextString = @"\B" + row.Key + @"\b";
				headingCount++;
				foreach (var row2 in row)
				{
					cadTable.InsertRows(headingCount, 8, 1);
					for (var j = 0; j < cadTable.Columns.Count; j++)
					{
						// The next-to-last column is written in bold; every other column is plain
						// text from ItemArray shifted by two.
						if (j == cadTable.Columns.Count - 2)
						{
							cadTable.Cells[headingCount, j].TextString = @"\B" + row2.ItemArray[j + 2] + @"\b";
						}
						else
						{
							cadTable.Cells[headingCount, j].TextString = row2.ItemArray[j + 2].ToString();
						}
					}

					headingCount++;
				}
			}

			// The first column is 70 wide, the second 30 and the last 15; the others keep the 11
			// they were inserted with.
			cadTable.Columns[0].Width = 70;
			cadTable.Columns[1].Width = 30;
			cadTable.Columns.Last().Width = 15;
			cadTable.Rows[0].Style = "_HEADER";
			cadTable.Rows[1].Style = "_DATA";
			cadTable.Rows[1].Borders.Bottom.LineWeight = LineWeight.LineWeight050;

			// For tables wider than six columns, thin right borders are set on columns 2 up to
			// Columns.Count - 5 in every row; with eight columns that means columns 2 and 3.
			if (cadTable.Columns.Count > 6)
			{
				for (var k = 2; k < cadTable.Columns.Count - 4; k++)
				{
					for (var p = 0; p < cadTable.Rows.Count; p++)
					{
						cadTable.Cells[p, k].Borders.Right.LineWeight = LineWeight.LineWeight015;
					}
				}
			}

			cadTable.Columns[0].Alignment = CellAlignment.MiddleLeft;

			// Rotates the row 0 caption cells by 90 degrees in every column but the first.
			for (var i = 1; i < cadTable.Columns.Count; i++)
			{
				cadTable.SetTextRotation(0, i, RotationAngle.Degrees090);
			}

			this.DrawTable(cadTable);
		}


		/// <summary>
		/// Draws one table per DataTable in list order. Each table prompts for its own insertion
		/// point, and a cancelled prompt skips only that table.
		/// </summary>
		public void DrawListOfPoles(List<DataTable> tables)
		{
			foreach (var table in tables)
			{
				DrawListOfPoles(table);
			}
		}

		/// <summary>
		/// Создание таблицы с позициями опор в DWG файле
		/// </summary>
		/// <param name="dataTable">Таблица с данными</param>
		public void DrawListOfPoles(DataTable dataTable)
		{
			// Yields title row 0, caption row 1 and data from row 2, which the indices below
			// depend on.
			Table cadTable = CreateCadTableFromData(dataTable);

			// Widths are indexed by column, so the DataTable may have at most six columns.
			int[] widths = { 30, 40, 30, 40, 30, 15 };

			for (int i = 0; i < cadTable.Columns.Count; i++)
			{
				cadTable.Columns[i].Width = widths[i];
			}

			cadTable.Rows[0].Style = "_TITLE";
			cadTable.Rows[1].Style = "_HEADER";
			cadTable.Rows[2].Style = "_DATA";

			cadTable.Rows[1].Height = 15;

			cadTable.Rows[0].Borders.Bottom.LineWeight = LineWeight.LineWeight050;
			cadTable.Rows[1].Borders.Bottom.LineWeight = LineWeight.LineWeight050;

			cadTable.Rows[cadTable.Rows.Count() - 1].Borders.Top.LineWeight = LineWeight.LineWeight050;
			cadTable.Rows[cadTable.Rows.Count() - 1].Borders.Bottom.LineWeight = LineWeight.LineWeight050;

			// Data rows with a value in the last column are left-aligned except in that column.
			// Rows where that value is null or empty are merged across all columns, centred and
			// framed with heavy top and bottom borders.
			for (int i = 2; i < cadTable.Rows.Count; i++)
			{
				var poleNumber = cadTable.Cells[i, cadTable.Columns.Count - 1].Value;

				if (poleNumber != null && poleNumber.ToString() != string.Empty)
				{
					for (int k = 0; k < cadTable.Columns.Count - 1; k++)
					{
						cadTable.Cells[i, k].Alignment = CellAlignment.MiddleLeft;
					}
				}
				else
				{
					cadTable.MergeCells(CellRange.Create(cadTable, i, 0, i, cadTable.Columns.Count - 1));
					cadTable.Rows[i].Borders.Top.LineWeight = LineWeight.LineWeight050;
					cadTable.Rows[i].Borders.Bottom.LineWeight = LineWeight.LineWeight050;
					cadTable.SetAlignment(i, 0, CellAlignment.MiddleCenter);
				}
			}

			this.DrawTable(cadTable);
		}

		/// <summary>
		/// Создание таблицы с позициями кабелей в DWG файле
		/// </summary>
		/// <param name="dataTable">Таблица с данными</param>
		public void DrawListOfCables(DataTable dataTable)
		{
			// Built without caption or title rows, because a three-row merged heading is added
			// below instead.
			Table cadTable = CreateCadTableFromData(dataTable, false, false);

			// Nine widths, one per column, so the DataTable may have at most nine columns.
			int[] colWidthMediumPositions = { 25, 60, 60, 20, 35, 16, 20, 35, 16 };

			for (int i = 0; i < cadTable.Columns.Count; i++)
			{
				cadTable.Columns[i].Width = colWidthMediumPositions[i];
			}

			// Two rows 7.5 high at the top and one row 20 high at index 2 form the heading, so
			// data starts at row 3.
			cadTable.InsertRows(0, 7.5, 2);
			cadTable.InsertRows(2, 20, 1);
			// loc_mark spans rows 0 to 2 of column 0. loc_root spans columns 1 and 2 of row 0, and
			// loc_start and loc_end each span rows 1 and 2 of their own column. loc_cabel spans
			// columns 3 to 8 of row 0 and splits in row 1 into loc_byProject (columns 3 to 5) and
			// loc_byFact (columns 6 to 8), each with three sub-headings in row 2.
			cadTable.MergeCells(CellRange.Create(cadTable, 0, 0, 2, 0));
			cadTable.MergeCells(CellRange.Create(cadTable, 0, 1, 0, 2));
			cadTable.MergeCells(CellRange.Create(cadTable, 0, 3, 0, 8));
			cadTable.MergeCells(CellRange.Create(cadTable, 1, 3, 1, 5));
			cadTable.MergeCells(CellRange.Create(cadTable, 1, 6, 1, 8));
			cadTable.MergeCells(CellRange.Create(cadTable, 1, 1, 2, 1));
			cadTable.MergeCells(CellRange.Create(cadTable, 1, 2, 2, 2));
			cadTable.Cells[0, 0].TextString = Res_Strings.loc_mark;
			cadTable.Cells[0, 1].TextString = Res_Strings.loc_root;
			cadTable.Cells[1, 1].TextString = Res_Strings.loc_start;
			cadTable.Cells[1, 2].TextString = Res_Strings.loc_end;
			cadTable.Cells[0, 3].TextString = Res_Strings.loc_cabel;
			cadTable.Cells[1, 3].TextString = Res_Strings.loc_byProject;
			cadTable.Cells[1, 6].TextString = Res_Strings.loc_byFact;
			cadTable.Cells[2, 3].TextString = Res_Strings.loc_;
			cadTable.Cells[2, 4].TextString = Res_Strings.loc_qty;
			cadTable.Cells[2, 5].TextString = Res_Strings.loc_length + ", " + Res_Strings.units_meter;
			cadTable.Cells[2, 6].TextString = Res_Strings.loc_;
			cadTable.Cells[2, 7].TextString = Res_Strings.loc_qty;
			cadTable.Cells[2, 8].TextString = Res_Strings.loc_length + ", " + Res_Strings.units_meter;
			cadTable.Rows[0].Style = "_HEADER";
			cadTable.Rows[1].Style = "_HEADER";
			cadTable.Rows[2].Style = "_HEADER";
			cadTable.Rows[3].Style = "_DATA";
			cadTable.Rows[2].Borders.Bottom.LineWeight = LineWeight.LineWeight050;
			cadTable.Rows[cadTable.Rows.Count() - 1].Borders.Bottom.LineWeight = LineWeight.LineWeight050;

			// Data rows are left-aligned except in the last column.
			for (int i = 3; i < cadTable.Rows.Count; i++)
			{
				for (int k = 0; k < cadTable.Columns.Count - 1; k++)
				{
					cadTable.Cells[i, k].Alignment = CellAlignment.MiddleLeft;
				}
			}

			this.DrawTable(cadTable);
		}

		/// <summary>
		/// Создание спецификации трасс в DWG файле
		/// </summary>
		/// <param name="dataTable">Таблица с данными</param>
		public void DrawListOfTrenches(DataTable dataTable)
		{
			// Copies the DataTable cell by cell, appends a totals row, then inserts a two-row
			// merged heading on top, so the totals row stays last.
			var current = Application.DocumentManager.MdiActiveDocument.Database;

			ObjectId myTableStyleId = this.CreateMyTableStyle();
			var cadTable = new Table();

			if (myTableStyleId == ObjectId.Null)
			{
				cadTable.TableStyle = current.Tablestyle;
			}
			else
			{
				cadTable.TableStyle = myTableStyleId;
			}

			// One row per DataTable row, each 8 high.
			cadTable.InsertRows(0, 8, dataTable.Rows.Count);

			// Column 0 is 10 wide, column 1 is 60 and every further column is 15.
			for (int i = 0; i < dataTable.Columns.Count; i++)
			{
				double width;
				if (i == 0)
				{
					width = 10;
				}
				else if (i == 1)
				{
					width = 60;
				}
				else
				{
					width = 15;
				}

				cadTable.InsertColumns(i, width, 1);
			}

			cadTable.DeleteColumns(cadTable.Columns.Count() - 1, 1);
			cadTable.DeleteRows(cadTable.Rows.Count() - 1, 1);

			// After the deletions, the row and column counts equal the DataTable's, so table row i
			// is DataTable row i.
			for (int i = 0; i < cadTable.Rows.Count; i++)
			{
				for (int j = 0; j < cadTable.Columns.Count; j++)
				{
					string columnData = dataTable.Rows[i].ItemArray[j].ToString();
					cadTable.Cells[i, j].TextString = columnData;
				}
			}

			// Appends the totals row; its label goes in column 1.
			cadTable.InsertRows(cadTable.Rows.Count(), 8, 1);
			cadTable.Cells[cadTable.Rows.Count() - 1, 1].TextString = Res_Strings.tr_sum_by_type;

			// Sums each column from index 2 on, skipping DBNull cells; the values must be doubles.
			// Example: 12.5, empty, 7.5 gives 20.
			for (int i = 2; i < dataTable.Columns.Count; i++)
			{
				double sumOfColumn = 0;
				foreach (var row in dataTable.Rows.Cast<DataRow>().Where(row => row.Field<double?>(i) != null))
				{
					sumOfColumn += row.Field<double>(i);
				}

				cadTable.Cells[cadTable.Rows.Count() - 1, i].TextString = sumOfColumn.ToString();
			}

			// The two inserted header rows shift every other row down by two. Columns 0 and 1 each
			// merge rows 0 and 1, and row 0 merges columns 2 to the last under one type heading,
			// with the DataTable's column names below it in row 1.
			cadTable.InsertRows(0, 8, 2);
			cadTable.MergeCells(CellRange.Create(cadTable, 0, 0, 1, 0));
			cadTable.MergeCells(CellRange.Create(cadTable, 0, 1, 1, 1));
			cadTable.MergeCells(CellRange.Create(cadTable, 0, 2, 0, cadTable.Columns.Count - 1));
			cadTable.Cells[0, 0].TextString = Res_Strings.sp_position;
			cadTable.Cells[0, 1].TextString = Res_Strings.tr_segment_num;
			cadTable.Cells[0, 2].TextString = Res_Strings.tr_type;

			for (int i = 2; i < cadTable.Columns.Count; i++)
			{
				cadTable.Cells[1, i].TextString = dataTable.Columns[i].ColumnName;
			}

			// Rows 0 and 1 get the header style, and every other row, the totals row included,
			// gets the data style.
			for (int i = 0; i < cadTable.Rows.Count(); i++)
			{
				cadTable.Rows[i].Style = (i == 0 || i == 1) ? "_HEADER" : "_DATA";
			}

			cadTable.Rows[1].Borders.Bottom.LineWeight = LineWeight.LineWeight050;
			cadTable.Rows.Last().Borders.Top.LineWeight = LineWeight.LineWeight050;
			cadTable.Rows.Last().Borders.Bottom.LineWeight = LineWeight.LineWeight050;

			for (int i = 2; i < cadTable.Rows.Count; i++)
			{
				cadTable.Cells[i, 1].Alignment = CellAlignment.MiddleLeft;
			}

			this.DrawTable(cadTable);
		}

		/// <summary>
		/// Draws a four-column work list: the data rows, then a header row of fixed labels inserted
		/// at row 0 and raised to 15 high. Widths are indexed by column, so the DataTable may have
		/// at most four columns.
		/// </summary>
		public void DrawWorkScopeTable(DataTable dataTable)
		{
			Table cadTable = this.CreateCadTableFromData(dataTable, false, false);
			var colWidth = new[] { 15, 65, 10, 25 };

			for (int i = 0; i < cadTable.Columns.Count; i++)
			{
				cadTable.Columns[i].Width = colWidth[i];
			}

			cadTable.InsertRows(0, 8, 1);
			cadTable.Cells[0, 0].TextString = Res_Strings.sp_position;
			cadTable.Cells[0, 1].TextString = Res_Strings.sp_works;
			cadTable.Cells[0, 2].TextString = Res_Strings.sp_unit2;
			cadTable.Cells[0, 3].TextString = Res_Strings.sp_quantity2;

			cadTable.Rows[0].Style = "_HEADER";
			cadTable.Rows[1].Style = "_DATA";
			cadTable.Rows[0].Height = 15;
			cadTable.Rows[cadTable.Rows.Count() - 1].Borders.Bottom.LineWeight = LineWeight.LineWeight050;
			for (int k = 1; k < cadTable.Rows.Count; k++)
			{
				cadTable.Cells[k, 1].Alignment = CellAlignment.MiddleLeft;
			}

			this.DrawTable(cadTable);
		}

		/// <summary>
		/// Создание DWGтаблицы на основе данных
		/// </summary>
		/// <param name="dataTable">Таблица с данными</param>
		/// <param name="writeHeaders">Писать заголовки</param>
		/// <param name="writeTitle">Писать заголовок таблицы</param>
		/// <returns>DWG-таблица</returns>
		private Table CreateCadTableFromData(DataTable dataTable, bool writeHeaders = true, bool writeTitle = true)
		{
			var current = Application.DocumentManager.MdiActiveDocument.Database;

			ObjectId myTableStyleId = CreateMyTableStyle();
			var cadTable = new Table();

			if (myTableStyleId == ObjectId.Null)
			{
				cadTable.TableStyle = current.Tablestyle;
			}
			else
			{
				cadTable.TableStyle = myTableStyleId;
			}

			// Data rows are 8 high and columns 20 wide; callers set their own widths afterwards.
			cadTable.InsertRows(0, 8, dataTable.Rows.Count);
			cadTable.InsertColumns(0, 20, dataTable.Columns.Count);

			cadTable.DeleteColumns(cadTable.Columns.Count() - 1, 1);
			cadTable.DeleteRows(cadTable.Rows.Count() - 1, 1);

			for (int i = 0; i < dataTable.Rows.Count; i++)
			{
				for (int j = 0; j < dataTable.Columns.Count; j++)
				{
					// Every value goes through ToString, so DBNull cells become empty text.
					string columnData = dataTable.Rows[i].ItemArray[j].ToString();

					cadTable.Cells[i, j].TextString = columnData;
				}
			}

			// The header row is inserted before the title row. With both flags set, the final
			// order is title at row 0, captions at row 1 and data from row 2; the title row is 10
			// high and merged across all columns.
			if (writeHeaders)
			{
				cadTable.InsertRows(0, 8, 1);
				for (int i = 0; i < dataTable.Columns.Count; i++)
				{
					cadTable.Cells[0, i].TextString = dataTable.Columns[i].Caption;
				}
			}

			if (writeTitle)
			{
				cadTable.InsertRows(0, 10, 1);
				cadTable.MergeCells(CellRange.Create(cadTable, 0, 0, 0, cadTable.Columns.Count() - 1));
				cadTable.Cells[0, 0].TextString = dataTable.TableName;
			}

			return cadTable;
		}

		/// <summary>
		/// Lets the user place cadTable. While the point prompt is open, MyInputMonitor draws a
		/// UCS-transformed clone at the cursor; only after a point is picked is the real table
		/// transformed, positioned and appended to the current space. A cancelled prompt adds
		/// nothing, and any exception is shown in an alert dialog rather than rethrown. The finally
		/// block always unhooks the monitor and clears tempCadTable.
		/// </summary>
		private void DrawTable(Table cadTable)
		{
			Document acDocMdi = Application.DocumentManager.MdiActiveDocument;
			Database acCurDb = acDocMdi.Database;
			Editor ed = acDocMdi.Editor;

			// Makes sure the table style exists; the returned id is not used here.
			this.CreateMyTableStyle();

			// The preview is a clone, so moving it does not change cadTable's position before the
			// pick.
			this.tempCadTable = (Table)cadTable.Clone();
			this.tempCadTable.TransformBy(ed.CurrentUserCoordinateSystem);

			try
			{
				ed.PointMonitor += this.MyInputMonitor;

				PromptPointResult pr1 = ed.GetPoint(Environment.NewLine + Res_Strings.ed_ChooseInsertPoint);
				if (pr1.Status != PromptStatus.OK)
				{
					return;
				}

				// The write happens under a document lock in a single transaction; nothing is
				// added unless Commit runs.
				using (acDocMdi.LockDocument())
				{
					using (Transaction acTrans = acDocMdi.Database.TransactionManager.StartTransaction())
					{
						cadTable.TransformBy(ed.CurrentUserCoordinateSystem);
						// The picked point is in UCS and is converted to WCS through cadUtils
						// before it becomes the table position.
						cadTable.Position = this.cadUtils.ConvertUCS2WCS(pr1.Value);

						cadTable.GenerateLayout();
						var acBlkTblRec = (BlockTableRecord)acTrans.GetObject(acCurDb.CurrentSpaceId, OpenMode.ForWrite);
						acBlkTblRec.AppendEntity(cadTable);
						acTrans.AddNewlyCreatedDBObject(cadTable, true);
						acTrans.Commit();
					}
				}
			}
			catch (System.Exception ex)
			{
				Application.ShowAlertDialog(ex.Message);
			}
			finally
			{
				ed.PointMonitor -= this.MyInputMonitor;
				this.tempCadTable = null;
			}
		}

		/// <summary>
		/// Runs on every cursor move while DrawTable's prompt is open; outside that window
		/// tempCadTable is null and nothing is drawn. It moves the preview to the raw cursor point
		/// and draws it as transient geometry.
		/// </summary>
		public void MyInputMonitor(object sender, PointMonitorEventArgs e)
		{
			if (e.Context == null || this.tempCadTable == null)
			{
				return;
			}

			this.tempCadTable.Position = e.Context.RawPoint;

			// Перерисовываем объект временно
			e.Context.DrawContext.Geometry.Draw(this.tempCadTable);
		}

		/// <summary>
		/// Returns the id of the "LEP_Specification" table style, creating it on first use. Header
		/// cells get margins of 1, data cells side margins of 2 and top and bottom margins of 1.
		/// Text is 2.5 high and centred in all row types, grid lines are heavy on title and header
		/// rows and on data-row verticals, and data rows get thin bottom lines.
		/// </summary>
		private ObjectId CreateMyTableStyle()
		{
			Document acDoc = Application.DocumentManager.MdiActiveDocument;
			Database acCurDb = acDoc.Database;
			ObjectId id = ObjectId.Null;

			using (acDoc.LockDocument())
			{
				using (Transaction acTrans = acDoc.Database.TransactionManager.StartTransaction())
				{
					var dict = (DBDictionary)acTrans.GetObject(acCurDb.TableStyleDictionaryId, OpenMode.ForRead);

					if (dict.Contains("LEP_Specification"))
					{
						id = dict.GetAt("LEP_Specification");
					}
					else
					{
						var acTableStyle = new TableStyle();
						acTableStyle.SetMargin(CellMargins.Left, 1, "_HEADER");
						acTableStyle.SetMargin(CellMargins.Right, 1, "_HEADER");
						acTableStyle.SetMargin(CellMargins.Top, 1, "_HEADER");
						acTableStyle.SetMargin(CellMargins.Bottom, 1, "_HEADER");
						acTableStyle.SetMargin(CellMargins.Left, 2, "_DATA");
						acTableStyle.SetMargin(CellMargins.Right, 2, "_DATA");
						acTableStyle.SetMargin(CellMargins.Top, 1, "_DATA");
						acTableStyle.SetMargin(CellMargins.Bottom, 1, "_DATA");

						acTableStyle.SetGridLineWeight(LineWeight.LineWeight050, (int)GridLineType.AllGridLines, (int)(RowType.TitleRow | RowType.HeaderRow));
						acTableStyle.SetGridLineWeight(LineWeight.LineWeight015, (int)GridLineType.HorizontalBottom, (int)RowType.DataRow);
						acTableStyle.SetGridLineWeight(LineWeight.LineWeight050, (int)GridLineType.VerticalGridLines, (int)RowType.DataRow);

						acTableStyle.SetTextHeight(2.5, (int)(RowType.DataRow | RowType.TitleRow | RowType.HeaderRow));
						acTableStyle.SetAlignment(CellAlignment.MiddleCenter, (int)(RowType.DataRow | RowType.TitleRow | RowType.HeaderRow));

						// Posting adds the style to the table style dictionary under that name, so
						// later calls take the lookup branch.
						id = acTableStyle.PostTableStyleToDatabase(acCurDb, "LEP_Specification");
						acTrans.AddNewlyCreatedDBObject(acTableStyle, true);
					}

					acTrans.Commit();
				}
			}

			return id;
		}

		/// <summary>
		/// Reads the typeface name of the drawing's current text style inside a transaction.
		/// </summary>
		private string GetCurrentFont()
		{
			string currentFont = string.Empty;
			Document acDoc = Application.DocumentManager.MdiActiveDocument;
			Database acCurDb = acDoc.Database;

			using (Transaction acTrans = acDoc.Database.TransactionManager.StartTransaction())
			{
				var currentStyle = (TextStyleTableRecord)acTrans.GetObject(acCurDb.Textstyle, OpenMode.ForRead);
				currentFont = currentStyle.Font.TypeFace.ToString();
			}

			return currentFont;
		}

		/// <summary>
		/// Draws a five-column table with title, caption and data rows from CreateCadTableFromData,
		/// right-aligning columns 2 and 3 in the data rows. Widths are indexed by column, so the
		/// DataTable may have at most five columns.
		/// </summary>
		public void DrawCoordinates(DataTable dataTable)
		{
			Table cadTable = this.CreateCadTableFromData(dataTable);

			int[] widths = new[] { 20, 30, 30, 30, 30 };

			for (int i = 0; i < cadTable.Columns.Count; i++)
			{
				cadTable.Columns[i].Width = widths[i];
			}

			cadTable.Rows[0].Style = "_TITLE";
			cadTable.Rows[1].Style = "_HEADER";
			cadTable.Rows[2].Style = "_DATA";

			cadTable.Rows[1].Borders.Bottom.LineWeight = LineWeight.LineWeight050;
			cadTable.Rows[cadTable.Rows.Count() - 1].Borders.Bottom.LineWeight = LineWeight.LineWeight050;

			for (int i = 2; i < cadTable.Rows.Count; i++)
			{
				cadTable.Cells[i, 2].Alignment = CellAlignment.MiddleRight;
				cadTable.Cells[i, 3].Alignment = CellAlignment.MiddleRight;
			}

			this.DrawTable(cadTable);
		}
	}
}
