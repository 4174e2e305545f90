/*
 * Draws a bill of materials as an AutoCAD table with six fixed columns. Draw switches the thread's
 * UI culture to the preferences culture while it builds header texts and rows, and restores it
 * after TableUtils.DrawTable places the table. Parts are sorted by Number and grouped by
 * HeadingName. Each group adds a spacer row, a bold heading row and one row per part.
 */
using System.Linq;
using DatabaseServices = Autodesk.AutoCAD.DatabaseServices;
using ApplicationServices = Autodesk.AutoCAD.ApplicationServices;
using QuaraVel.Resources;
using QuaraVel.Core.Entities;

namespace QuaraVel.Application.Plugin
{
    public class BillOfMaterials1PoleReport
    {
        private readonly IPreferencesRepository preferencesRepository;

        public BillOfMaterials1PoleReport(IPreferencesRepository preferencesRepository)
        {
            this.preferencesRepository = preferencesRepository;
        }

        public void Draw(System.Collections.Generic.List<PartForBomDwgDTO> bom)
        {
            var oldculture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            System.Threading.Thread.CurrentThread.CurrentUICulture = preferencesRepository.GetPreferences().Culture;
            DatabaseServices.Database db = ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            // A null id means no style came back, so the table falls back to the drawing's current
            // table style.
            DatabaseServices.ObjectId stID = TableUtils.CreateMyTableStyle(TableUtils.TableStyle.SLNormal);
            var table = new DatabaseServices.Table();
            if (stID == DatabaseServices.ObjectId.Null)
                table.TableStyle = db.Tablestyle;
            else
                table.TableStyle = stID;

            // Widths and header texts pair up by index, so both arrays must keep the same length
            // and order.
            var widthes = new[] { 15, 60, 65, 10, 15, 20 };
            var texts = new string[] { Res_Strings.sp_position, Res_Strings.sp_nameShort1, Res_Strings.sp_name1, Res_Strings.sp_quantity, Res_Strings.sp_weight, Res_Strings.sp_note};
            // The header row goes in at index 0 with height 15. Each column inserted at i pushes
            // the table's default column right, so after the loop the default column is at index 6
            // and the default row at index 1.
            table.InsertRows(0, 15, 1);
            for (var i = 0; i < widthes.Count(); i++)
            {
                table.InsertColumns(i, widthes[i], 1);
                table.Cells[0, i].TextString = texts[i];
            }
            //таблица создается с избыточным количеством столбцов из-за того, что у таблицы хотя бы
            //один столбец и хотя бы одна строка/здесь и ниже об удалении лишних
            table.DeleteColumns(table.Columns.Count() - 1, 1);
            table.DeleteRows(table.Rows.Count() - 1, 1);

            // k is the index of the last filled row. For two headings with two parts and one part,
            // the rows end up as 0 header, 1 spacer, 2 heading, 3 and 4 parts, 5 spacer, 6
            // heading, 7 part.
            var k = 0;
            string font = FontUtils.GetCurrentFont();
            // GroupBy keeps groups in order of first appearance, so headings follow the smallest
            // Number in each group and parts stay in Number order within a heading.
            var heads = from n in bom.OrderBy(n => n.Number)
                        group n by n.HeadingName;

            foreach (var head in heads) // Объявление переменной под названием head.
            {
                // Each heading gets an empty spacer row, then a bold heading row in column 1, bold
                // through the \f font code of the current font with b1.
                k++;
                table.InsertRows(k, 8, 1);
                k++;
                table.InsertRows(k, 8, 1);
                table.Cells[k, 1].TextString = "{\\f" + font + "|b1;" + head.Key + "}";
                table.Cells[k, 1].Alignment = DatabaseServices.CellAlignment.MiddleLeft;

                foreach (var part in head)
                {
                    k++;
                    table.InsertRows(k, 8, 1);
                    table.Cells[k, 0].TextString = part.Number.ToString();
                    table.Cells[k, 1].TextString = part.Id;
                    table.Cells[k, 2].TextString = part.LongName;
                    table.Cells[k, 2].Alignment = DatabaseServices.CellAlignment.MiddleLeft;
                    table.Cells[k, 3].TextString = part.Quantity.ToString();
                    // A zero weight is left blank rather than printed as 0.
                    table.Cells[k, 4].TextString = part.Weight == 0 ? string.Empty : part.Weight.ToString();
                    table.Cells[k, 5].TextString = part.Comment;
                }
            }

            // An empty list leaves only the header row, so the styles are set only when the first
            // spacer row exists.
            if (table.Rows.Count() >= 2)
            {
                table.Rows[0].Style = "_HEADER";
                table.Rows[1].Style = "_DATA";
            }


            TableUtils.DrawTable(table);
            System.Threading.Thread.CurrentThread.CurrentUICulture = oldculture;

        }
    }
}
