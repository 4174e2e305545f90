/*
 * Appends one data-styled row at the end of an AutoCAD table and returns its index.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace QuaraVel.Application.Plugin;

public static class CadTableExtensions
{
    public static int InsertLastRow(this Table table)
    {
        table.InsertRows(table.Rows.Count, 8, 1);

        // The appended row is last, hence Count minus one.
        var index = table.Rows.Count - 1;
        table.Rows[index].Style = "_DATA";
        table.Rows[index].Borders.Bottom.LineWeight = LineWeight.LineWeight015;

        return index;
    }
}
