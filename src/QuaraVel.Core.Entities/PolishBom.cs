/*
 * Turns lines of poles and service lines into DataTables for a bill of materials. There are two
 * parts tables, one per pole and one per service line, each with one quantity column per item;
 * header tables whose columns line up with those; a spans table; and a conductor markings table.
 * The constructor builds all six from the lists it is given, so later changes to those lists do
 * not reach the tables. Every structure, service line and extra-parts line adds a column named
 * after its Handle, so handles must differ from each other and from the fixed column names, or
 * DataTable throws when the column is added.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using QuaraVel.Resources;

namespace QuaraVel.Core.Entities
{
    /// <summary>
    /// Bill of material
    /// </summary>
    public class PolishBom 
    {
        /// <summary>
        /// Lines in the order their columns appear in every table; each line's structures become
        /// pole columns, and its extra parts become one more column after all pole columns.
        /// </summary>
        private readonly LinkedList<LinePolishBom> lines;
        /// <summary>
        /// Service lines not tied to any structure; they get columns after all attached service
        /// lines, and their header has only a number and a name.
        /// </summary>
        private readonly LinkedList<StructurePolishBom> unattachedServiceLines;
        /// <summary>
        /// When false, new rows get an empty comment and part and conductor comments are ignored.
        /// </summary>
        private readonly bool writeComments;

        /// <summary>
        /// Names of the fixed columns built by CreateEmptyTable; headingOrder and partDescription
        /// are removed again before a parts table is returned.
        /// </summary>
        private const string numberColumnName = "number";
        private const string headingColumnName = "heading";
        private const string headingOrderColumnName = "headingOrder";
        private const string partNameColumnName = "partName";
        private const string partDescriptionColumnName = "partDescription";
        private const string unitColumnName = "unit";
        private const string totalColumnName = "total";
        private const string weightColumnName = "weight";
        private const string weightSumColumnName = "weightSum";
        private const string commentColumnName = "comment";
        private const string supplierColumnName = "supplier";

        public DataTable SpansTable { get; }

        public DataTable PolesHeadingsTable { get; }

        public DataTable PolesTable { get; }

        public DataTable ServiceLinesTable { get; }

        public DataTable ServiceLinesHeadingsTable { get; }

        public DataTable ConductorsMarkingsTable { get; }

        /// <summary>
        /// The fields are assigned before any table is built because every Create method reads
        /// them.
        /// </summary>
        public PolishBom(LinkedList<LinePolishBom> lines, LinkedList<StructurePolishBom> unattachedServiceLines, bool writeComments)
        {
            this.lines = lines;
            this.unattachedServiceLines = unattachedServiceLines;
            this.writeComments = writeComments;
            SpansTable = CreateSpansTable();
            PolesHeadingsTable = CreatePolesHeadingsTable();
            PolesTable = CreatePartsTable(true);
            ServiceLinesTable = CreatePartsTable(false);
            ServiceLinesHeadingsTable = CreateServiceLinesHeadingsTable();
            ConductorsMarkingsTable = CreateConductorsMarkingsTable();
        }
        
        /// <summary>
        /// Builds the poles table (forPoles true) or the service lines table. Fixed columns come
        /// first, then one quantity column per structure or service line in list order, then
        /// extra-parts columns for poles or unattached service line columns. After that come
        /// totals, conductor rows, weight sums, numbering by heading group, and the joining of part
        /// ID with description, and the result is sorted by number.
        /// </summary>
        private DataTable CreatePartsTable(bool forPoles)
        {
            var res = CreateEmptyTable();

            //add columns
            if (forPoles)
            {
                foreach (var line in lines)
                {
                    foreach (var structure in line.Structures)
                    {
                        AddColumnToTable(ref res, structure.Handle, structure.Parts );
                    }
                }
            }
            else
            {
                foreach (var line in lines)
                {
                    foreach (var structure in line.Structures)
                    {
                        foreach (var sl in structure.ServiceLines)
                        {
                            AddColumnToTable(ref res, sl.Handle, sl.Parts);
                        }
                    }
                }
            }

            // Extra-parts columns are added only for lines that have any, matching the columns
            // CreatePolesHeadingsTable adds.
            if (forPoles)
            {
                foreach (var line in lines)
                {
                    if (line.ExtraParts.Any())
                    {
                        AddColumnToTable(ref res, line.Handle, line.ExtraParts);
                    }
                }
            }
            else
            {
                foreach (var serviceLine in unattachedServiceLines)
                {
                    AddColumnToTable(ref res, serviceLine.Handle, serviceLine.Parts);
                }
            }

            //add totals
            foreach (DataRow row in res.Rows)
            {
                var total = 0d;
                if ((row.RowState != DataRowState.Deleted) && (row.RowState != DataRowState.Detached))
                {
                    for (var c = 11; c < res.Columns.Count; c++)
                    {
                        DataColumn column = res.Columns[c];
                        if (!(row.ItemArray[column.Ordinal] is DBNull))
                        {
                            total = total + row.Field<double>(column.ColumnName);
                        }
                    }

                    // Rounding to 7 places first strips floating-point noise, then Ceiling rounds
                    // up to the next thousandth: 1.2341 becomes 1234.1, then 1235, giving 1.235,
                    // while 1.234 stays 1.234.
                    row.SetField(totalColumnName, Math.Ceiling(Math.Round(total, 7) * 1000) / 1000);
                }
            }

            // Conductors get no quantity column: their quantity goes straight into the already
            // rounded total, either added to the row with the same heading and ID or as a new row,
            // so lines sharing a conductor ID add up in one row.
            if (forPoles)
            {
                foreach (var line in lines)
                {
                    if (line.Conductor != null)
                    {
                        var conductor = line.Conductor;
                        object[] key = { conductor.TargetHeaderName, conductor.ID_element };
                        if (res.Rows.Contains(key))
                        {
                            var row = res.Rows.Find(key);
                            var totalSum = (row.Field<double?>(totalColumnName) ?? 0) + conductor.Quantity;
                            row.SetField(totalColumnName, totalSum);
                            // Comments merge line by line, in the same way as in AddColumnToTable.
                            if (writeComments && !string.IsNullOrWhiteSpace(conductor.Comment))
                            {
                                var comment = row.Field<string>(commentColumnName);
                                if (string.IsNullOrWhiteSpace(comment))
                                {
                                    row.SetField(commentColumnName, conductor.Comment.Trim());
                                }
                                else if (!comment.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Contains(conductor.Comment.Trim()))
                                {
                                    row.SetField(commentColumnName, comment + Environment.NewLine + conductor.Comment.Trim());
                                }
                            }
                        }
                        else
                        {
                            var comment = writeComments && !string.IsNullOrWhiteSpace(conductor.Comment) ? conductor.Comment.Trim() : string.Empty;
                            var newRow = res.NewRow();
                            newRow.SetField(headingColumnName, conductor.TargetHeaderName);
                            newRow.SetField(headingOrderColumnName, conductor.TargetHeaderOrder);
                            newRow.SetField(partNameColumnName, conductor.ID_element);
                            newRow.SetField(partDescriptionColumnName, conductor.LongName);
                            newRow.SetField(unitColumnName, conductor.Unit);
                            newRow.SetField(weightColumnName, conductor.Weight);
                            newRow.SetField(totalColumnName, conductor.Quantity);
                            newRow.SetField(commentColumnName, comment);
                            newRow.SetField(supplierColumnName, conductor.Supplier);
                            res.Rows.Add(newRow);
                        }
                    }
                }
            }

            //weight sum
            foreach (DataRow row in res.Rows)
            {
                if ((row.RowState != DataRowState.Deleted) && (row.RowState != DataRowState.Detached))
                {
                    var weight = row.Field<double>(weightColumnName);
                    // Both row-creating paths set weight, so it can be read as a double. A zero
                    // weight is set to null so the cell shows empty and weightSum stays empty;
                    // otherwise weightSum is weight times total, rounded up to the thousandth,
                    // e.g. 2.5 times 3 gives 7.5.
                    if (weight != 0)
                    {
                        var total = row.Field<double>(totalColumnName);
                        var weightSum = weight * total;
                        row.SetField(weightSumColumnName, Math.Ceiling(Math.Round(weightSum, 7) * 1000) / 1000);
                    }
                    else
                    {
                        row.SetField(weightColumnName, null as double?);
                    }
                }
            }

            // The second OrderBy sorts by headingOrder, and because LINQ ordering is stable, rows
            // with the same headingOrder keep their part-name order from the first sort. Groups
            // come out by ascending headingOrder and are keyed by the order value rather than the
            // heading text, so two headings with the same order share one prefix.
            var idGrouping = res.AsEnumerable().OrderBy(row => row.Field<string>(partNameColumnName)).OrderBy(row => row.Field<int>(headingOrderColumnName)).GroupBy(row => row.Field<int>(headingOrderColumnName));
            int prefixCount = 1;

            // Numbers are group rank, a dot, then the position in the group: with heading orders 5
            // and 9, rows of order 5 get 1.1, 1.2 and rows of order 9 get 2.1.
            foreach (var idGroup in idGrouping)
            {
                int suffixCount = 1;
                foreach (var row in idGroup)
                {
                    row.SetField(numberColumnName, string.Format("{0}.{1}", prefixCount, suffixCount++));
                }
                ++prefixCount;
            }
            
            // headingOrder is needed only for numbering and is dropped before the table leaves
            // this method.
            res.Columns.Remove(headingOrderColumnName);
            foreach (DataRow row in res.Rows)
            {
                var partName = row.Field<string>(partNameColumnName);
                var partDescription = row.Field<string>(partDescriptionColumnName);
                // Part ID and description are joined with a space into partName; a null
                // description leaves the ID followed by a space.
                row.SetField(partNameColumnName, $"{partName} {partDescription}");
            }
            res.Columns.Remove(partDescriptionColumnName);
            res.AcceptChanges();
            // CopyToDataTable throws on an empty sequence, so an empty table is returned as is;
            // otherwise the rows are copied into a new table ordered by number with
            // NaturalComparator.
            var result = res.Rows.Count > 0 ? res.AsEnumerable().OrderBy(n => n.Field<string>(numberColumnName), new NaturalComparator()).CopyToDataTable() : res;

            // Captions are set on the returned table after copying; columns given no caption keep
            // their column name as caption.
            result.Columns[numberColumnName].Caption = Res_Strings.sp_position;
            result.Columns[headingColumnName].Caption = string.Empty;
            result.Columns[unitColumnName].Caption = Res_Strings.sp_unit;
            result.Columns[totalColumnName].Caption = Res_Strings.grEd_sum;
            result.Columns[weightColumnName].Caption = Res_Strings.sp_weight;
            result.Columns[weightSumColumnName].Caption = string.Empty;
            result.Columns[commentColumnName].Caption = Res_Strings.sp_note;
            result.Columns[supplierColumnName].Caption = Res_Strings.sp_manufacturer;
            result.AcceptChanges();

            return result;
        }

        /// <summary>
        /// Adds a quantity column named columnName and writes into it the quantity of each part
        /// marked UseInTheBOM. Parts are matched to rows by heading and part ID, so the same part
        /// listed twice in one item is summed. Rows created for earlier columns stay DBNull in this
        /// column. Heading and ID must not be null because they form the primary key.
        /// </summary>
        private void AddColumnToTable(ref DataTable myTable, string columnName, ObservableCollection<Part> parts)
        {
            var column = new DataColumn(columnName, Type.GetType("System.Double"));
            myTable.Columns.Add(column);
            
            foreach (var part in parts)
            {
                if (part.UseInTheBOM)
                {
                    object[] key = { part.TargetHeaderName, part.ID_element };
                    if (myTable.Rows.Contains(key))
                    {
                        var row = myTable.Rows.Find(key);
                        // The cell can still be DBNull when the row was created for another item,
                        // hence the fallback to 0.
                        var total = (row.Field<double?>(column.ColumnName) ?? 0) + part.Quantity;
                        row.SetField(column.ColumnName, total);
                        // A comment is appended on a new line only if no existing line equals it
                        // after trimming: with existing lines A and B, a comment " B " adds
                        // nothing, while "C" becomes a third line.
                        if (writeComments && !string.IsNullOrWhiteSpace(part.Comment))
                        {
                            var comment = row.Field<string>(commentColumnName);
                            if (string.IsNullOrWhiteSpace(comment))
                            {
                                row.SetField(commentColumnName, part.Comment.Trim());
                            }
                            else if (!comment.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Contains(part.Comment.Trim()))
                            {
                                row.SetField(commentColumnName, comment + Environment.NewLine + part.Comment.Trim());
                            }
                        }
                    }
                    else
                    {
                        // A new row takes its heading order, description, unit, weight and
                        // supplier from the first part seen with this key; later parts with that
                        // key only add quantity and comments.
                        var comment = writeComments && !string.IsNullOrWhiteSpace(part.Comment) ? part.Comment.Trim() : string.Empty;
                        var newRow = myTable.NewRow();
                        newRow.SetField(headingColumnName, part.TargetHeaderName);
                        newRow.SetField(headingOrderColumnName, part.TargetHeaderOrder);
                        newRow.SetField(partNameColumnName, part.ID_element);
                        newRow.SetField(partDescriptionColumnName, part.LongName);
                        newRow.SetField(unitColumnName, part.Unit);
                        newRow.SetField(weightColumnName, part.Weight);
                        newRow.SetField(commentColumnName, comment);
                        newRow.SetField(supplierColumnName, part.Supplier);
                        newRow.SetField(column.ColumnName, part.Quantity);
                        myTable.Rows.Add(newRow);
                    }
                }
            }
        }

        private DataTable CreateEmptyTable()
        {
            var table = new DataTable();
            var number = new DataColumn(numberColumnName, Type.GetType("System.String"));
            var heading = new DataColumn(headingColumnName, Type.GetType("System.String"));
            var headingOrder = new DataColumn(headingOrderColumnName, Type.GetType("System.Int32"));
            var partName = new DataColumn(partNameColumnName, Type.GetType("System.String"));
            var partDescription = new DataColumn(partDescriptionColumnName, Type.GetType("System.String"));
            var unit = new DataColumn(unitColumnName, Type.GetType("System.String"));
            var total = new DataColumn(totalColumnName, Type.GetType("System.Double"));
            var weight = new DataColumn(weightColumnName, Type.GetType("System.Double"));
            var weightSum = new DataColumn(weightSumColumnName, Type.GetType("System.Double"));
            var comment = new DataColumn(commentColumnName, Type.GetType("System.String"));
            var supplier = new DataColumn(supplierColumnName, Type.GetType("System.String"));
            table.Columns.Add(number);
            table.Columns.Add(heading);
            table.Columns.Add(headingOrder);
            table.Columns.Add(partName);
            table.Columns.Add(partDescription);
            table.Columns.Add(unit);
            table.Columns.Add(total);
            table.Columns.Add(weight);
            table.Columns.Add(weightSum);
            table.Columns.Add(comment);
            table.Columns.Add(supplier);

            // The heading and part-name primary key lets Rows.Contains and Rows.Find take a
            // two-item key in that order, and it makes both columns refuse nulls.
            table.PrimaryKey = new[] { table.Columns[heading.ColumnName], table.Columns[partName.ColumnName] };
            return table;
        }

        /// <summary>
        /// Four header rows above the pole columns: row 0 rotation angle, row 1 structure number,
        /// row 2 structure name, row 3 line name. Columns are added in the same order as in the
        /// poles parts table, so the two line up column by column.
        /// </summary>
        private DataTable CreatePolesHeadingsTable()
        {
            var table = new DataTable("HeadingsTable");
            table.Rows.Add();
            table.Rows.Add();
            table.Rows.Add();
            table.Rows.Add();

            foreach (var line in lines)
            {
                foreach (var structure in line.Structures)
                {
                    var newCol = new DataColumn(structure.Handle, Type.GetType("System.String"));
                    table.Columns.Add(newCol);
                    // Angles below 0.1 leave the cell empty; others are rounded to a whole number,
                    // e.g. 12.6 shows as 13.
                    if (structure.RotationAngle >= 0.1)
                    {
                        table.Rows[0].SetField(newCol, Math.Round(structure.RotationAngle));
                    }
                    table.Rows[1].SetField(newCol, structure.Number);
                    table.Rows[2].SetField(newCol, structure.Name);
                    table.Rows[3].SetField(newCol, line.Name);
                }
            }
            foreach (var line in lines)
            {
                // Extra-parts columns fill only the name row, using the sp_ExtraParts format with
                // the line name.
                if (line.ExtraParts.Any())
                {
                    var newCol = new DataColumn(line.Handle, Type.GetType("System.String"));
                    table.Columns.Add(newCol);
                    table.Rows[2].SetField(newCol, string.Format(Res_Strings.sp_ExtraParts, line.Name));
                }
            }

            return table;
        }

        /// <summary>
        /// Header rows for service line columns: parent structure number and name in rows 0 and 1,
        /// service line number and name in rows 2 and 3. Unattached service lines have no parent,
        /// so their rows 0 and 1 stay empty.
        /// </summary>
        private DataTable CreateServiceLinesHeadingsTable()
        {
            var table = new DataTable("HeadingsTable");
            table.Rows.Add();
            table.Rows.Add();
            table.Rows.Add();
            table.Rows.Add();

            foreach (var line in lines)
            {
                foreach (var structure in line.Structures)
                {
                    foreach (var serviceLine in structure.ServiceLines)
                    {
                        var newCol = new DataColumn(serviceLine.Handle, Type.GetType("System.String"));
                        table.Columns.Add(newCol);
                        table.Rows[0].SetField(newCol, structure.Number);
                        table.Rows[1].SetField(newCol, structure.Name);
                        table.Rows[2].SetField(newCol, serviceLine.Number);
                        table.Rows[3].SetField(newCol, serviceLine.Name);
                    }
                }
            }

            foreach (var serviceLine in unattachedServiceLines)
            {
                var newCol = new DataColumn(serviceLine.Handle, Type.GetType("System.String"));
                table.Columns.Add(newCol);
                table.Rows[2].SetField(newCol, serviceLine.Number);
                table.Rows[3].SetField(newCol, serviceLine.Name);
            }

            return table;
        }

        /// <summary>
        /// Three rows per pole column: row 2 holds the distance to the next pole rounded to 0.1,
        /// left empty when it is zero; row 1 holds the section number; row 0 holds the section
        /// length in the first column of each section. Only lines with a conductor and at least one
        /// structure take part, and section numbers keep counting across lines.
        /// </summary>
        private DataTable CreateSpansTable()
        {
            var table = new DataTable("SpansTable");
            table.Rows.Add();
            table.Rows.Add();
            table.Rows.Add();

            var idCount = 0;
            var currentFirstColumnOrdinal = 0;
            var currentNextDistance = 0d;
            foreach (var line in lines)
            {
                if ((line.Conductor != null) && line.Structures.Any())
                {
                    // A pole with no parts at all counts as an anchor; an anchor at either end
                    // makes the pole next to it start a new section.
                    var firstPoleIsAnchor = !line.Structures.First.Value.Parts.Any();
                    var lastPoleIsAnchor = !line.Structures.Last.Value.Parts.Any();
                    for (var pole = line.Structures.First; pole != null; pole = pole.Next)
                    {
                        var newCol = new DataColumn(pole.Value.Handle, Type.GetType("System.Double"));
                        table.Columns.Add(newCol);
                        // The rounded distance is what gets summed, so a section length is a sum
                        // of rounded spans.
                        var distance = Math.Round(pole.Value.NextPoleDistance, 1);
                        if (pole.Value.NextPoleDistance != 0)
                        {
                            table.Rows[2].SetField(newCol, distance);
                        }

                        if (pole == line.Structures.First)
                        {
                            idCount++;
                            currentNextDistance = distance;
                            currentFirstColumnOrdinal = newCol.Ordinal;
                        }
                        else
                        {
                            // A section closes at a pole next to an anchor end, at a pole turned
                            // more than 30, or at the last pole. The closed length goes into the
                            // section's first column, and the current pole starts the next
                            // section. Example: five poles with distances 50, 60, 70, 80 and 0, no
                            // anchors and no sharp turns, give section 1 for the first four poles
                            // with 260 above the first, and section 2 for the last pole.
                            var isAnchorChange = ((pole.Previous == line.Structures.First) && firstPoleIsAnchor) || ((pole.Next == line.Structures.Last) && lastPoleIsAnchor);

                            if (isAnchorChange || pole.Value.RotationAngle > 30 || pole == line.Structures.Last)
                            {
                                idCount++;
                                // Row 0 gets a length only when a later break closes the section,
                                // so the section opened by the last pole gets none.
                                table.Rows[0].SetField(currentFirstColumnOrdinal, currentNextDistance);
                                currentNextDistance = distance;
                                currentFirstColumnOrdinal = newCol.Ordinal;
                            }
                            else
                            {
                                currentNextDistance += distance;
                            }
                        }

                        table.Rows[1].SetField(newCol, idCount);                        
                    }
                }
            }
            return table;
        }

        /// <summary>
        /// One row per distinct conductor ID and one column per pole; each line writes a marker
        /// into its conductor's row under each of its poles, and other rows stay empty there. The
        /// markers follow the break rules of CreateSpansTable: "|--" for the first pole, "--|" for
        /// the last, "--|--" at a break, and "-----" elsewhere.
        /// </summary>
        private DataTable CreateConductorsMarkingsTable()
        {
            var table = new DataTable("ConductorsMarkings");
            var nameCol = new DataColumn("name",Type.GetType("System.String"));
            table.Columns.Add(nameCol);
            table.PrimaryKey = new[] { nameCol };
            
            foreach (var line in lines)
            {
                if (line.Conductor != null)
                {
                    DataRow lineRow;
                    // Lines with the same conductor ID share one row.
                    if (table.Rows.Contains(line.Conductor.ID_element))
                    {
                        lineRow = table.Rows.Find(line.Conductor.ID_element);
                    }
                    else
                    {
                        lineRow = table.Rows.Add(line.Conductor.ID_element);
                    }

                    if (line.Structures.Any())
                    {
                        var pole = line.Structures.First;
                        var firstPoleIsAnchor = !line.Structures.First.Value.Parts.Any();
                        var lastPoleIsAnchor = !line.Structures.Last.Value.Parts.Any();
                        while (pole != null)
                        {
                            string value;
                            // The checks run in this order, so on a two-pole line whose first pole
                            // has no parts, the last pole gets "--|--" rather than "--|".
                            if (pole == line.Structures.First)
                            {
                                value = "|--";
                            }
                            else if ((pole.Previous == line.Structures.First) && firstPoleIsAnchor)
                            {
                                value = "--|--";
                            }
                            else if ((pole.Next == line.Structures.Last) && lastPoleIsAnchor)
                            {
                                value = "--|--";
                            }
                            else if (pole == line.Structures.Last)
                            {
                                value = "--|";
                            }
                            else if (pole.Value.RotationAngle > 30)
                            {
                                value = "--|--";
                            }
                            else
                            {
                                value = "-----";
                            }

                            string colName = pole.Value.Handle;
                            var newCol = new DataColumn(colName, Type.GetType("System.String"));
                            table.Columns.Add(newCol);
                            lineRow.SetField(colName, value);
                            pole = pole.Next;
                        }
                    }
                }
            }

            // Rows are sorted by name with NaturalComparator; the Count check keeps
            // CopyToDataTable from throwing when there are no rows.
            var result = table.Rows.Count > 0 ? table.AsEnumerable().OrderBy(n => n.Field<string>(nameCol), new NaturalComparator()).CopyToDataTable() : table;
            return result;
        }
    }
}
