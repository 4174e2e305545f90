/*
 * Builds AutoCAD tables from a System.Data DataTable and lets the user place them with a live
 * preview. CreateCadTableFromData first ensures a named table style through CreateMyTableStyle,
 * then fills a new Table with cells and optional header and title rows. DrawTable shows a clone of
 * such a table following the cursor while asking for an insertion point, then appends the original
 * to the current space. The static field tempCadTable carries the clone from DrawTable to the
 * point-monitor handler.
 */
namespace QuaraVel.Application.Plugin
{
    using Autodesk.AutoCAD.ApplicationServices.Core;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.EditorInput;
    using QuaraVel.Resources;
    using System;
    using System.Data;
    using System.Linq;

    public static class TableUtils
    {
        /// <summary>
        /// Preview clone, non-null only while DrawTable is prompting; being static, one field
        /// serves every call.
        /// </summary>
        private static Autodesk.AutoCAD.DatabaseServices.Table tempCadTable;

        public static void DrawTable(Autodesk.AutoCAD.DatabaseServices.Table cadTable)
        {
            Autodesk.AutoCAD.ApplicationServices.Document mdiActiveDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database database = mdiActiveDocument.Database;
            Editor editor = mdiActiveDocument.Editor;
            // Ensures the SLNormal style exists in this drawing, whatever style the passed table
            // uses.
            CreateMyTableStyle(TableStyle.SLNormal);
            // Only the clone is drawn as the preview. Both tables get the current UCS matrix, the
            // clone here and the original only after a point is picked.
            tempCadTable = (Autodesk.AutoCAD.DatabaseServices.Table) cadTable.Clone();
            tempCadTable.TransformBy(editor.CurrentUserCoordinateSystem);
            try
            {
                // The handler is attached before GetPoint so the preview tracks the cursor during
                // the prompt. The finally block removes it with a new delegate, which compares
                // equal to this one because it wraps the same static method.
                editor.PointMonitor += new PointMonitorEventHandler(TableUtils.MyInputMonitor);
                PromptPointResult result = editor.GetPoint(Environment.NewLine + Res_Strings.ed_ChooseInsertPoint);
                if (result.Status == PromptStatus.OK)
                {
                    using (mdiActiveDocument.LockDocument())
                    {
                        using (Transaction transaction = mdiActiveDocument.Database.TransactionManager.StartTransaction())
                        {
                            cadTable.TransformBy(editor.CurrentUserCoordinateSystem);
                            // GetPoint returns a UCS point, which passes through Converter.ToWCS
                            // before becoming the position. GenerateLayout lays out rows and
                            // columns before the table is added.
                            cadTable.Position = Converter.ToWCS(result.Value);
                            cadTable.GenerateLayout();
                            (transaction.GetObject(database.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord).AppendEntity(cadTable);
                            transaction.AddNewlyCreatedDBObject(cadTable, true);
                            transaction.Commit();
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Any exception during placement is shown in an alert dialog and is not passed on
                // to the caller.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(exception.Message);
            }
            finally
            {
                // Runs on success, cancel and error alike: the handler is detached and the clone
                // disposed. An original table that was not appended stays with the caller.
                editor.PointMonitor -= new PointMonitorEventHandler(TableUtils.MyInputMonitor);
                if (tempCadTable != null)
                {
                    tempCadTable.Dispose();
                }
                tempCadTable = null;
            }
        }

        private static void MyInputMonitor(object sender, PointMonitorEventArgs e)
        {
            if ((e.Context == null) || (tempCadTable == null))
            {
                return;
            }
            // Each mouse move places the clone at the raw cursor point and draws it as transient
            // geometry. Events with no context or draw context, or with no active preview, are
            // ignored.
            tempCadTable.Position = e.Context.RawPoint;
            Autodesk.AutoCAD.GraphicsInterface.ViewportDraw drawContext = e.Context.DrawContext;
            if (drawContext == null)
            {
                return;
            }
            drawContext.Geometry.Draw(tempCadTable);
        }

        public static ObjectId CreateMyTableStyle(TableStyle styleName = TableStyle.SLNormal)
        {
            Autodesk.AutoCAD.ApplicationServices.Document mdiActiveDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database database = mdiActiveDocument.Database;
            ObjectId objectId = ObjectId.Null;
            using (mdiActiveDocument.LockDocument())
            {
                using (Transaction transaction = mdiActiveDocument.Database.TransactionManager.StartTransaction())
                {
                    DBDictionary dictionary = (DBDictionary) transaction.GetObject(database.TableStyleDictionaryId, OpenMode.ForRead);
                    // Styles are keyed by the enum member's name, so an existing style is reused
                    // unchanged and only a missing one is built.
                    if (dictionary.Contains(styleName.ToString()))
                    {
                        objectId = dictionary.GetAt(styleName.ToString());
                    }
                    else
                    {
                        Autodesk.AutoCAD.DatabaseServices.TableStyle style = new Autodesk.AutoCAD.DatabaseServices.TableStyle();
                        // Header cells get a margin of 1.0 on every side; data cells get 2.0 left
                        // and right and 1.0 top and bottom.
                        style.SetMargin(CellMargins.Left, 1.0, "_HEADER");
                        style.SetMargin(CellMargins.Right, 1.0, "_HEADER");
                        style.SetMargin(CellMargins.Top, 1.0, "_HEADER");
                        style.SetMargin(CellMargins.Bottom, 1.0, "_HEADER");
                        style.SetMargin(CellMargins.Left, 2.0, "_DATA");
                        style.SetMargin(CellMargins.Right, 2.0, "_DATA");
                        style.SetMargin(CellMargins.Top, 1.0, "_DATA");
                        style.SetMargin(CellMargins.Bottom, 1.0, "_DATA");
                        // The masks go to SetGridLineWeight as raw integers: the thin style makes
                        // one call, and the normal style makes three in sequence.
                        if (styleName == TableStyle.SLThinLines)
                        {
                            style.SetGridLineWeight(LineWeight.LineWeight015, 0x3f, 7);
                        }
                        else
                        {
                            style.SetGridLineWeight(LineWeight.LineWeight050, 0x3f, 6);
                            style.SetGridLineWeight(LineWeight.LineWeight015, 4, 1);
                            style.SetGridLineWeight(LineWeight.LineWeight050, 0x38, 1);
                        }
                        style.SetTextStyle(database.Textstyle, 7);
                        style.SetTextHeight(2.5, 7);
                        style.SetAlignment(CellAlignment.MiddleCenter, 7);
                        // Posting adds the style to the table-style dictionary under the enum name
                        // and returns its id; the style is then registered with the transaction
                        // before the commit.
                        objectId = style.PostTableStyleToDatabase(database, styleName.ToString());
                        transaction.AddNewlyCreatedDBObject(style, true);
                    }
                    transaction.Commit();
                }
            }
            return objectId;
        }

        public static Autodesk.AutoCAD.DatabaseServices.Table CreateCadTableFromData(DataTable dataTable, bool writeHeaders, bool writeTitle, TableStyle styleName = TableStyle.SLNormal)
        {
            Database database = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            ObjectId objectId = CreateMyTableStyle(styleName);
            Autodesk.AutoCAD.DatabaseServices.Table table = new Autodesk.AutoCAD.DatabaseServices.Table();
            if (objectId == ObjectId.Null)
            {
                table.TableStyle = database.Tablestyle;
            }
            else
            {
                table.TableStyle = objectId;
            }
            // Rows and columns are inserted at index 0, ahead of the single row and column a fresh
            // Table starts with, and the trailing one of each is then deleted. Example: 3 data
            // rows and 2 columns give 4 by 3, trimmed to 3 by 2, with rows 8.0 high and columns
            // 20.0 wide.
            table.InsertRows(0, 8.0, dataTable.Rows.Count);
            table.InsertColumns(0, 20.0, dataTable.Columns.Count);
            table.DeleteColumns(table.Columns.Count() - 1, 1);
            table.DeleteRows(table.Rows.Count() - 1, 1);
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                table.Rows[i].Style = "_DATA";
                for (int j = 0; j < dataTable.Columns.Count; j++)
                {
                    // Each value is written as its ToString text, so DBNull becomes an empty cell.
                    string str = dataTable.Rows[i].ItemArray[j].ToString();
                    table.Cells[i, j].TextString = str;
                }
            }
            if (writeHeaders)
            {
                // Inserting at index 0 pushes the data rows down by one, and the new header row
                // shows each column's Caption.
                table.InsertRows(0, 8.0, 1);
                table.Rows[0].Style = "_HEADER";
                for (int k = 0; k < dataTable.Columns.Count; k++)
                {
                    table.Cells[0, k].TextString = dataTable.Columns[k].Caption;
                }
            }
            if (writeTitle)
            {
                // The title is also inserted at index 0, so the final order is title, header,
                // data. Its row is merged across all columns and shows the DataTable's TableName.
                table.InsertRows(0, 10.0, 1);
                table.Rows[0].Style = "_TITLE";
                table.MergeCells(CellRange.Create(table, 0, 0, 0, table.Columns.Count() - 1));
                table.Cells[0, 0].TextString = dataTable.TableName;
            }
            if (styleName != TableStyle.SLThinLines)
            {
                // In the normal style, whichever row ends the table gets a heavy bottom border.
                table.Rows.Last<Autodesk.AutoCAD.DatabaseServices.Row>().Borders.Bottom.LineWeight = new LineWeight?(LineWeight.LineWeight050);
            }
            return table;
        }

        public enum TableStyle
        {
            SLNormal,
            SLThinLines
        }
    }
}
