// Stand-in for the CAD host (AutoCAD .NET API): the table entity the add-in's reports build. Rows grow downwards
// from Position (the top left corner); rows, columns, cells and borders are views on the table's own lists.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum CellAlignment { TopLeft = 1, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight }
    public enum CellMargins { Top = 1, Left = 2, Bottom = 4, Right = 8 }
    public enum RotationAngle { DegreesUnknown = -1, Degrees000 = 0, Degrees090 = 1, Degrees180 = 2, Degrees270 = 3 }
    public enum TableBreakFlowDirection { Right = 1, Vertical = 2, Left = 4 }
    [Flags] public enum TableBreakOptions { None = 0, EnableBreaking = 1, RepeatTopLabels = 2, RepeatBottomLabels = 4, AllowManualPositions = 8, AllowManualHeights = 16 }

    public class Table : BlockReference
    {
        internal struct RowInfo { public double Height; public string Style; }
        internal struct CellInfo { public string Text; public CellAlignment Alignment; public RotationAngle Rotation; }
        internal List<RowInfo> RowList = new List<RowInfo> { new RowInfo { Height = 10, Style = "_DATA" } };
        internal List<double> ColumnWidths = new List<double> { 20 };
        internal List<CellInfo> CellList = new List<CellInfo> { new CellInfo { Alignment = CellAlignment.MiddleCenter } };
        /// <summary>Merged ranges, four numbers each: top row, left column, bottom row, right column.</summary>
        internal List<int> Merged = new List<int>();
        /// <summary>Border line weights set on rows or cells, as "row 3 Bottom=LineWeight050".</summary>
        internal List<string> BorderWeights = new List<string>();
        internal List<double> BreakHeights = new List<double>();
        internal double BreakSpacing;

        public Table() { }
        public ObjectId TableStyle { get; set; }
        public bool BreakEnabled { get; set; }
        public TableBreakFlowDirection BreakFlowDirection { get; set; } = TableBreakFlowDirection.Right;
        public TableBreakOptions BreakOptions { get; set; }
        internal int NumRows => RowList.Count;
        internal int NumColumns => ColumnWidths.Count;
        public double Height => RowList.Sum(r => r.Height);
        public double Width => ColumnWidths.Sum();
        public RowsCollection Rows => new RowsCollection(Enumerable.Range(0, NumRows).Select(i => new Row(this, i)));
        public ColumnsCollection Columns => new ColumnsCollection(Enumerable.Range(0, NumColumns).Select(i => new Column(this, i)));
        public CellRange Cells => CellRange.Create(this, 0, 0, NumRows - 1, NumColumns - 1);

        internal int Index(int row, int column) => row >= 0 && row < NumRows && column >= 0 && column < NumColumns ? row * NumColumns + column : throw new ArgumentOutOfRangeException();
        internal void Change(int row, int column, Func<CellInfo, CellInfo> change) { int i = Index(row, column); CellList[i] = change(CellList[i]); }

        public void InsertRows(int row, double height, int rows)
        {
            for (int k = 0; k < rows; k++)
            {
                RowList.Insert(row, new RowInfo { Height = height, Style = "_DATA" });
                CellList.InsertRange(row * NumColumns, Enumerable.Repeat(new CellInfo { Alignment = CellAlignment.MiddleCenter }, NumColumns));
            }
        }
        public void InsertColumns(int col, double width, int columns)
        {
            for (int k = 0; k < columns; k++)
            {
                for (int r = NumRows - 1; r >= 0; r--) CellList.Insert(r * NumColumns + col, new CellInfo { Alignment = CellAlignment.MiddleCenter });
                ColumnWidths.Insert(col, width);
            }
        }
        public void DeleteRows(int row, int rows) { CellList.RemoveRange(row * NumColumns, rows * NumColumns); RowList.RemoveRange(row, rows); }
        public void DeleteColumns(int col, int columns)
        {
            for (int k = 0; k < columns; k++)
            {
                for (int r = NumRows - 1; r >= 0; r--) CellList.RemoveAt(r * NumColumns + col);
                ColumnWidths.RemoveAt(col);
            }
        }
        public void MergeCells(CellRange range) => Merged.AddRange(new[] { range.TopRow, range.LeftColumn, range.BottomRow, range.RightColumn });
        public void SetAlignment(int row, int column, CellAlignment alignment) => Change(row, column, c => { c.Alignment = alignment; return c; });
        public void SetTextRotation(int row, int column, RotationAngle rotation) => Change(row, column, c => { c.Rotation = rotation; return c; });
        internal void SetTextString(int row, int column, string value) => Change(row, column, c => { c.Text = value; return c; });
        internal string GetTextString(int row, int column) => CellList[Index(row, column)].Text ?? "";
        /// <summary>Sizes come straight from the rows and columns, so there is nothing to lay out.</summary>
        public void GenerateLayout() { }
        public void SetBreakSpacing(double spacing) => BreakSpacing = spacing;
        public void SetBreakHeight(int index, double height)
        {
            while (BreakHeights.Count <= index) BreakHeights.Add(0);
            BreakHeights[index] = height;
        }

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            var m = BlockTransform;
            return new[] { new Point3d(0, 0, 0), new Point3d(Width, 0, 0), new Point3d(0, -Height, 0), new Point3d(Width, -Height, 0) }.Select(p => p.TransformBy(m));
        }

        internal LineWeight? Border(string key) =>
            BorderWeights.Where(b => b.StartsWith(key + "=")).Select(b => (LineWeight?)Enum.Parse<LineWeight>(b.Substring(key.Length + 1))).LastOrDefault();
        internal void Border(string key, LineWeight? value) { BorderWeights.RemoveAll(b => b.StartsWith(key + "=")); if (value != null) BorderWeights.Add($"{key}={value}"); }
    }

    public class RowsCollection : IEnumerable<Row>
    {
        private readonly List<Row> rows;
        internal RowsCollection(IEnumerable<Row> rows) { this.rows = rows.ToList(); }
        public int Count => rows.Count;
        public Row this[int index] => rows[index];
        public IEnumerator<Row> GetEnumerator() => rows.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ColumnsCollection : IEnumerable<Column>
    {
        private readonly List<Column> columns;
        internal ColumnsCollection(IEnumerable<Column> columns) { this.columns = columns.ToList(); }
        public int Count => columns.Count;
        public Column this[int index] => columns[index];
        public IEnumerator<Column> GetEnumerator() => columns.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Row
    {
        private readonly Table table; private readonly int index;
        internal Row(Table table, int index) { this.table = table; this.index = index; }
        public double Height { get => table.RowList[index].Height; set { var r = table.RowList[index]; r.Height = value; table.RowList[index] = r; } }
        public string Style { get => table.RowList[index].Style; set { var r = table.RowList[index]; r.Style = value; table.RowList[index] = r; } }
        public CellBorders Borders => new CellBorders(table, $"row {index}");
    }

    public class Column
    {
        private readonly Table table; private readonly int index;
        internal Column(Table table, int index) { this.table = table; this.index = index; }
        public double Width { get => table.ColumnWidths[index]; set => table.ColumnWidths[index] = value; }
        /// <summary>Sets the alignment of every cell in the column.</summary>
        public CellAlignment? Alignment
        {
            get => table.NumRows == 0 ? null : table.CellList[table.Index(0, index)].Alignment;
            set { for (int r = 0; r < table.NumRows; r++) table.SetAlignment(r, index, value ?? CellAlignment.MiddleCenter); }
        }
    }

    public class Cell
    {
        private readonly Table table; private readonly int row, column;
        internal Cell(Table table, int row, int column) { this.table = table; this.row = row; this.column = column; table.Index(row, column); }
        public string TextString { get => table.GetTextString(row, column); set => table.SetTextString(row, column, value); }
        /// <summary>
        /// Value is stored as invariant-culture text and read back as that string, so a number set
        /// here comes back as a string, whereas AutoCAD's Cell.Value keeps the value with its own
        /// data type.
        /// </summary>
        public object Value { get => TextString; set => TextString = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture); }
        public CellAlignment? Alignment { get => table.CellList[table.Index(row, column)].Alignment; set => table.SetAlignment(row, column, value ?? CellAlignment.MiddleCenter); }
        public CellBorders Borders => new CellBorders(table, $"cell {row},{column}");
    }

    public class CellRange
    {
        private readonly Table table;
        private CellRange(Table table, int topRow, int leftColumn, int bottomRow, int rightColumn)
        { this.table = table; TopRow = topRow; LeftColumn = leftColumn; BottomRow = bottomRow; RightColumn = rightColumn; }
        public static CellRange Create(Table table, int topRow, int leftColumn, int bottomRow, int rightColumn) => new CellRange(table, topRow, leftColumn, bottomRow, rightColumn);
        public int TopRow { get; }
        public int LeftColumn { get; }
        public int BottomRow { get; }
        public int RightColumn { get; }
        public Cell this[int row, int column] => new Cell(table, row, column);
    }

    /// <summary>
    /// Only Top, Bottom and Right borders exist in this stub; AutoCAD's CellBorders also has Left,
    /// Horizontal, Vertical and Outline.
    /// </summary>
    public class CellBorders
    {
        internal CellBorders(Table table, string key)
        {
            Top = new CellBorder(table, key + " Top"); Bottom = new CellBorder(table, key + " Bottom"); Right = new CellBorder(table, key + " Right");
        }
        public CellBorder Top { get; }
        public CellBorder Bottom { get; }
        public CellBorder Right { get; }
    }

    public class CellBorder
    {
        private readonly Table table; private readonly string key;
        internal CellBorder(Table table, string key) { this.table = table; this.key = key; }
        public LineWeight? LineWeight { get => table.Border(key); set => table.Border(key, value); }
    }
}
