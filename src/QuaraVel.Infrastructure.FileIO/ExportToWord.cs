/*
 * Produces a Word bill of materials by copying a language-specific specification template to the
 * destination and filling the copy in place. The method finds the last table row that holds a
 * bracketed placeholder and clones it into an empty prototype that records which column each
 * placeholder sits in. It then inserts one filled clone per BOM entry below that row, in input
 * order. Header and Group entries get extra formatting, and each one after the first is preceded
 * by a blank spacer row. The placeholder row is removed before the document is saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using QuaraVel.Core.Entities;
using System.IO;

namespace QuaraVel.Infrastructure.FileIO
{
    public class ExportToWord
    {
        private readonly IPreferencesRepository preferencesRepository;
        private readonly IRuntimeEnvironment pluginEnvironment;

        /// <summary>
        /// Preferences supply the culture that picks the template, and the environment supplies the
        /// folder it is read from.
        /// </summary>
        public ExportToWord(IPreferencesRepository preferencesRepository, IRuntimeEnvironment pluginEnvironment)
        {
            this.preferencesRepository = preferencesRepository;
            this.pluginEnvironment = pluginEnvironment;
        }

        /// <summary>
        /// Fills the specification template with the bill of materials rows.
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="bom"></param>
        public void BillOfMaterialsToWord(string filename, IEnumerable<BomRowDTO> bom)
        {

            // Get tempalte
            string templateFilename = Path.Combine(pluginEnvironment.ResourcesFolder, "specification_" + preferencesRepository.GetPreferences().Culture.TwoLetterISOLanguageName + ".docx");
            // With a German culture, for example, the method first tries specification_de.docx and
            // falls back to specification.docx when that file does not exist.
            if (!File.Exists(templateFilename))
            {
                templateFilename = Path.Combine(pluginEnvironment.ResourcesFolder, "specification.docx");
            }
            // The copy is made before the placeholder search, so a template without placeholders
            // still leaves an unfilled copy at the destination.
            File.Copy(templateFilename, filename, true); // Copy template to destination

            // Find rows by any of possible text
            var rows = new Dictionary<string, int?>
            {
                {SL_NUM, null},
                {SL_NAME, null},
                {SL_ID, null},
                {SL_CODE, null},
                {SL_SUPPLIER, null},
                {SL_UNIT, null},
                {SL_QTY, null},
                {SL_WEIGHT, null},
                {SL_COMMENT, null}
            };

            // The document is opened for editing, and the edits reach the file when it is
            // disposed.
            WordprocessingDocument wordDocument = WordprocessingDocument.Open(filename, true);
            var body = wordDocument.MainDocumentPart.Document.Body;

            TableRow currRow = null;
            // Only tables that are direct children of the body are scanned. The break exits just
            // the placeholder loop, so scanning continues and currRow ends up as the last matching
            // row in the document.
            foreach (var table in body.Elements<Table>())
            {
                foreach (var row in table.Elements<TableRow>())
                {
                    foreach (var r in rows)
                    {
                        if (row.InnerText.Contains(r.Key)) 
                        {
                            currRow = row;
                            break;
                        }
                    }
                }
            }

            if (currRow == null) 
            {
                wordDocument.Dispose();
                return; // was not found
            }

            // The template row stays in place as the insertion anchor until the end, and newRow
            // becomes the empty prototype that every output row is cloned from.
            var newRow = currRow.Clone() as TableRow;
            var lastRow = currRow;

            // Iterating this snapshot lets the loop assign column indexes into rows without
            // enumerating the dictionary it is changing.
            var retVals = rows.ToArray();
            
            int j = 0;
            // j counts the row's cells, so a placeholder in the third cell maps to index 2, and
            // placeholders that are not found keep null. Each matched cell is cut down to one
            // paragraph holding only its first run, with the text removed, which keeps the run's
            // formatting for values. First throws if a placeholder cell has no paragraph or no
            // run.
            foreach (var tc in newRow.Elements<TableCell>())
            {
                foreach (var s in retVals)
                {
                    if (tc.InnerText.Contains(s.Key))
                    {
                        rows[s.Key] = j;
                        var p = tc.Elements<Paragraph>().First().Clone() as Paragraph;
                        var text = p.Elements<Run>().First().Clone() as Run;
                        text.RemoveAllChildren<Text>();
                        p.RemoveAllChildren<Run>();
                        p.Append(text);
                        tc.RemoveAllChildren<Paragraph>();
                        tc.Append(p);
                    }
                }
                j++;
            }

            // Fill data in rows
            bool isFirstBoard = false;
            foreach (var currBoard in bom)
            {

                // Add new row for every new ParentObject
                if (currBoard.Style == RowStyle.Header || currBoard.Style == RowStyle.Group)
                {
                    //Aligment of Parent in single row

                    if (isFirstBoard)
                    {
                        var addRow = newRow.Clone() as TableRow;
                        lastRow.InsertAfterSelf(addRow);
                        lastRow = addRow;
                    }
                    else
                    {
                        isFirstBoard = true;
                    }
                }

                var boardRow = newRow.Clone() as TableRow;
                // Only placeholders that were located in the template are filled, at the cell
                // index recorded during the prototype scan.
                foreach (var fill in rows.Where(n => n.Value != null))
                {
                    TableCell tc = boardRow.Elements<TableCell>().ElementAt((int)fill.Value);
                    string val = "";
                    switch (fill.Key)
                    {
                        case SL_NUM:
                            val = currBoard.Number;
                            break;
                        case SL_NAME:
                            val = currBoard.LongName;
                            break;
                        case SL_ID:
                            val = currBoard.Id;
                            break;
                        case SL_CODE:
                            val = currBoard.Code;
                            break;
                        case SL_SUPPLIER:
                            val = currBoard.Supplier;
                            break;
                        case SL_UNIT:
                            val = currBoard.Unit;
                            break;
                        case SL_QTY:
                            val = currBoard.QuantityToString;
                            break;
                        case SL_WEIGHT:
                            val = currBoard.WeightToString;
                            break;
                        case SL_COMMENT:
                            val = currBoard.Comment;
                            break;
                        default:
                            continue;
                    }
                    // The value goes into the single run left in the prototype cell, so it
                    // inherits the template's formatting.
                    Run run = tc.Elements<Paragraph>().First().Elements<Run>().First();
                    run.Append(new Text(val));
                    if (currBoard.Style == RowStyle.Header || currBoard.Style == RowStyle.Group)
                    {
                        run.SetBold();
                    }
                    if (currBoard.Style == RowStyle.Header && fill.Key == SL_NAME)
                    {
                        run.SetUnderline();
                    }
                }
                // Advancing lastRow keeps the inserted rows in BOM order below the template row.
                lastRow.InsertAfterSelf(boardRow);
                lastRow = boardRow;
            }

            // Removing the template row after all inserts leaves the filled rows in its place, and
            // disposing writes the document.
            currRow.Remove();
            wordDocument.Dispose();
        }


        /// <summary>
        /// Cell text in the template must contain these strings exactly, brackets included, because
        /// matching is by substring.
        /// </summary>
        private const string SL_NUM = "[SL_NUM]";
        private const string SL_NAME = "[SL_NAME]";
        private const string SL_ID = "[SL_ID]";
        private const string SL_CODE = "[SL_CODE]";
        private const string SL_SUPPLIER = "[SL_SUPPLIER]";
        private const string SL_UNIT = "[SL_UNIT]";
        private const string SL_QTY = "[SL_QTY]";
        private const string SL_WEIGHT = "[SL_WEIGHT]";
        private const string SL_COMMENT = "[SL_COMMENT]";

    }
}
