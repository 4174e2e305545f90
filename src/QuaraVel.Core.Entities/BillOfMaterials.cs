/*
 * Builds a bill of materials tree from drawing objects by grouping their parts into top-level
 * sections, each named by its object's target header. Each part lands either directly in that
 * section or in a named subsection beneath it. Parts with the same ID_element within one section
 * are merged by summing quantities and joining distinct comments. After grouping, every part is
 * given a number string, by either multilevel or single-level numbering. Finally, quantities are
 * rounded up to three decimals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace QuaraVel.Core.Entities
{
    public class BillOfMaterials
    {
        /// <summary>
        /// Top-level sections in creation order; each holds direct parts and at most one further
        /// level of subsections.
        /// </summary>
        public ObservableCollection<Section> Headers { get; set; }

        /// <summary>
        /// writeComments false clears every part comment; multilevelNumbering picks which Numerate
        /// overload runs once all parts are grouped.
        /// </summary>
        public BillOfMaterials(List<ISpecificable> drawingObjects, bool multilevelNumbering, bool writeComments)
        {
            Headers = new ObservableCollection<Section>();

            foreach (ISpecificable obj in drawingObjects)
            {
                // An object with an empty part list creates no section at all.
                if (obj.GetBillOfMaterials().Any())
                {
                    Section targetHeader;
                    //Utwórz parent header lub wykorzystaj istniejący
                    if (Headers.Where(n => n.Name == obj.ObjectType.TargetHeaderName).Any())
                    {
                        targetHeader = Headers.Where(n => n.Name == obj.ObjectType.TargetHeaderName).First();
                    }
                    else
                    {
                        targetHeader = new Section(obj.ObjectType.TargetHeaderName, obj.ObjectType.TargetHeaderOrder);
                        Headers.Add(targetHeader);
                    }

                    foreach (Part _part in obj.GetBillOfMaterials())
                    {
                        // Clearing comments when they are off means the merge step below never
                        // accumulates any comment text.
                        if (writeComments)
                        {
                            _part.Comment = _part.Comment.Trim();
                        }
                        else
                        {
                            _part.Comment = string.Empty;
                        }
                        // A part goes straight into the top section only when its own target
                        // header equals its object's target header.
                        if (targetHeader.Name == _part.TargetHeaderName)
                        {
                            if(targetHeader.Parts.Where(n => n.Key.ID_element == _part.ID_element).Any())
                            {
                                // The first Part stored for an ID_element stays as the dictionary
                                // key and absorbs later quantities and comments; later instances
                                // with that ID are not added.
                                KeyValuePair<Part, string> part = targetHeader.Parts.Where(n => n.Key.ID_element == _part.ID_element).First();
                                part.Key.Quantity += _part.Quantity;
                                if (writeComments && !string.IsNullOrWhiteSpace(_part.Comment))
                                {
                                    if (string.IsNullOrWhiteSpace(part.Key.Comment))
                                    {
                                        part.Key.Comment = _part.Comment;
                                    }
                                    else
                                    {
                                        // A comment is appended only if it is not already one of
                                        // the existing lines, so "cut" added twice to "paint"
                                        // yields "paint" and "cut" on two lines.
                                        if (!part.Key.Comment.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Contains(_part.Comment))
                                        {
                                            part.Key.Comment += Environment.NewLine + _part.Comment;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                targetHeader.Parts.Add(_part, "");
                            }
                        }
                        else if (targetHeader.Headers.Where(n => n.Name == _part.TargetHeaderName).Any())
                        {
                            // Subsections are matched by name within this top section only, and
                            // merging follows the same rules as for direct parts.
                            Section subHeader = targetHeader.Headers.Where(n => n.Name == _part.TargetHeaderName).First();
                            if (subHeader.Parts.Where(n => n.Key.ID_element == _part.ID_element).Any())
                            {
                                KeyValuePair<Part, string> part = subHeader.Parts.Where(n => n.Key.ID_element == _part.ID_element).First();
                                part.Key.Quantity += _part.Quantity;
                                if (writeComments && !string.IsNullOrWhiteSpace(_part.Comment))
                                {
                                    if (string.IsNullOrWhiteSpace(part.Key.Comment))
                                    {
                                        part.Key.Comment = _part.Comment;
                                    }
                                    else
                                    {
                                        if (!part.Key.Comment.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Contains(_part.Comment))
                                        {
                                            part.Key.Comment += Environment.NewLine + _part.Comment;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                subHeader.Parts.Add(_part, "");
                            }
                        }
                        else
                        {
                            // The first part naming an unknown subsection creates it, using that
                            // part's TargetHeaderOrder as the subsection's order.
                            Section subHeader = new Section(_part.TargetHeaderName, _part.TargetHeaderOrder);
                            targetHeader.Headers.Add(subHeader);
                            subHeader.Parts.Add(_part, "");
                        }
                    }
                }
            }

            // Numbering runs before rounding and only writes dictionary values, so it does not
            // depend on quantities.
            if (multilevelNumbering)
            {
                Numerate(1);
            }
            else
            {
                Numerate();
            }

            //Zaokrąglenie wyników w górę do 3 miejsc po przecinku
            foreach (Section level1 in Headers)
            {
                foreach (var part in level1.Parts)
                {
                    // Rounding to seven places first drops tiny arithmetic residue so the ceiling
                    // does not bump an exact value up; for example, 1.2341 becomes 1234.1, ceils
                    // to 1235 and ends as 1.235.
                    part.Key.Quantity = Math.Ceiling(Math.Round(part.Key.Quantity, 7) * 1000) / 1000;
                }
                foreach (var level2 in level1.Headers)
                {
                    foreach (var level2_part in level2.Parts.OrderBy(n => n.Key.ID_element))
                    {
                        level2_part.Key.Quantity = Math.Ceiling(Math.Round(level2_part.Key.Quantity, 7) * 1000) / 1000;
                    }
                }
            }
        }

        /// <summary>
        /// Numerates Headers with multilevel numbering.
        /// </summary>
        /// <param name="level1Number">Level1 header number</param>
        public void Numerate(int level1Number)
        {
            // Sections go by Order and parts by ID_element; a first section with two direct parts
            // numbers them 1.1 and 1.2, then its first subsection becomes 1.3 with parts 1.3.1 and
            // 1.3.2.
            foreach (Section level1 in Headers.OrderBy(n => n.Order))
            {
                level1.Number = level1Number.ToString();
                int subHeaderNumber = 1;
                foreach (var part in level1.Parts.OrderBy(n => n.Key.ID_element))
                {
                    level1.Parts[part.Key] = string.Format("{0}.{1}", level1Number, subHeaderNumber);
                    subHeaderNumber++;
                }
                foreach (var level2 in level1.Headers.OrderBy(n => n.Order))
                {
                    // Subsection numbers share the counter with the direct parts, so they continue
                    // after the last direct part's number.
                    level2.Number = string.Format("{0}.{1}", level1Number, subHeaderNumber);
                    int partNumber = 1;
                    foreach (var level2_part in level2.Parts.OrderBy(n => n.Key.ID_element))
                    {
                        level2.Parts[level2_part.Key] = string.Format("{0}.{1}.{2}", level1Number, subHeaderNumber, partNumber);
                        partNumber++;
                    }
                    subHeaderNumber++;
                }
                level1Number++;
            }
        }

        /// <summary>
        /// Numerates Headers with single level numbering.
        /// </summary>
        public void Numerate()
        {
            // One counter runs across all parts in every section and subsection, and section
            // Number values are left as they were.
            int partNumber = 1;
            foreach (Section level1 in Headers.OrderBy(n => n.Order))
            {
                foreach (var part in level1.Parts.OrderBy(n => n.Key.ID_element))
                {
                    level1.Parts[part.Key] = partNumber.ToString();
                    partNumber++;
                }
                foreach (var level2 in level1.Headers.OrderBy(n => n.Order))
                {
                    foreach (var level2_part in level2.Parts.OrderBy(n => n.Key.ID_element))
                    {
                        level2.Parts[level2_part.Key] = partNumber.ToString();
                        partNumber++;
                    }
                }
            }
        }
    }
}
