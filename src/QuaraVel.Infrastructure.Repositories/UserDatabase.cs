/*
 * Loads a user database XML file into two lists: parts from the userElements section and
 * structures from the blocks section. The constructor runs Initialize and then ReadStructures, and
 * that order matters because Initialize sets Version, which ReadStructures uses to choose between
 * the version 2.0 and version 1.1 layouts. Version 1.1 blocks are first rewritten into the 2.0
 * shape by ConvertFromOldStyleToNew, then pass through the same DeserializeStructure as 2.0
 * blocks. Errors are reported in message boxes rather than thrown, except for a null argument to
 * DeserializeStructure.
 */
namespace QuaraVel.Infrastructure.Repositories {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Xml.Linq;

    using QuaraVel.Resources;
    using QuaraVel.Core.Entities;

    [Obsolete]
    public class UserDatabase {
        /// <summary>
        /// Initialize and ReadStructures each load this path on their own, so the file is parsed
        /// twice per construction.
        /// </summary>
        private readonly string dbFilePath;

        public List<StructureUserDB> Structures { get; set; }

        /// <summary>
        /// Set from the root version element by Initialize, or to "0.0" if that read fails;
        /// ReadStructures recognises only "2.0" and "1.1".
        /// </summary>
        public string Version { get; set; }

        public List<UserPart> Parts { get; set; }

        public UserDatabase(string dbFilePath) {
            this.dbFilePath = dbFilePath;
            // When the file is missing, a message is shown and the constructor returns before the
            // lists are created, so Parts, Structures and Version stay null.
            if (!File.Exists(dbFilePath)) {
                MessageBox.Show(Res_Strings.incorrectPathToUserDB, Res_Strings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The lists must exist before Initialize and ReadStructures run, because both only
            // append to them.
            this.Parts = new List<UserPart>();
            this.Structures = new List<StructureUserDB>();
            this.Initialize();
            this.ReadStructures();
        }

        public void Initialize() {
            try {
                XElement xRoot = XElement.Load(this.dbFilePath);
                this.Version = xRoot.Element("version").Value;
                // Each DocumentElement under the top userElements node holds nested userElements
                // children, one per part; every child becomes a UserPart, and absent child
                // elements leave the matching property at its default.
                IEnumerable<XElement> elms = xRoot.Element("userElements").Descendants("DocumentElement");
                foreach (var item in elms) {
                    IEnumerable<XElement> xex = item.Elements("userElements");
                    foreach (var p in xex) {
                        UserPart part = new UserPart();
                        if (p.Element("id_element") != null) {
                            part.ID_element = p.Element("id_element").Value;
                        }

                        if (p.Element("id_default_heading") != null) {
                            part.Id_default_heading = Convert.ToInt32(p.Element("id_default_heading").Value);
                        }

                        if (p.Element("longName") != null) {
                            part.LongName = p.Element("longName").Value;
                        }

                        if (p.Element("code") != null) {
                            part.Code = p.Element("code").Value;
                        }

                        if (p.Element("originFactory") != null) {
                            part.Supplier = p.Element("originFactory").Value;
                        }

                        if (p.Element("unit") != null) {
                            part.Unit = p.Element("unit").Value;
                        }

                        if (p.Element("weight") != null) {
                            // Parsed with en-US rules, so a value such as "2.5" reads as 2.5
                            // whatever the machine's culture.
                            part.Weight = Convert.ToDouble(p.Element("weight").Value, new CultureInfo("en-US"));
                        }

                        this.Parts.Add(part);
                    }
                }
            }
            catch (Exception ex) {
                MessageBox.Show(@"Файл пользовательской БД поврежден или имеет неверный формат." + Environment.NewLine + Environment.NewLine + ex.Message + Environment.NewLine + Environment.NewLine + @"Проверьте настройки.", Res_Strings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                // Parts added before the failure stay in the list, and the "0.0" version steers
                // ReadStructures into its unknown-format branch.
                this.Version = "0.0";
                return;
            }
        }

        public void ReadStructures() {
            try {
                XElement xRootDB = XElement.Load(this.dbFilePath);
                // Version 2.0 blocks are already in the Element shape that DeserializeStructure
                // expects.
                if (this.Version == "2.0") {
                    IEnumerable<XElement> elms = xRootDB.Element("blocks").Elements("Element");
                    foreach (XElement xStruct in elms) {
                        this.Structures.Add(DeserializeStructure(xStruct));
                    }
                } else if (this.Version == "1.1") {
                    IEnumerable<XElement> elms = xRootDB.Element("blocks").Elements("BlockObject");
                    foreach (var oldStyleXStruct in elms) {
                        // Version 1.1 BlockObject entries are rebuilt as Element nodes first, so
                        // both versions share one deserializer.
                        XElement newStyleElement = this.ConvertFromOldStyleToNew(oldStyleXStruct);
                        this.Structures.Add(UserDatabase.DeserializeStructure(newStyleElement));
                    }
                }
                else {
                    MessageBox.Show(@"Файл пользовательской БД поврежден или имеет неверный формат." + Environment.NewLine + @"Проверьте настройки.", Res_Strings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                    // An unrecognised version leaves the structure list empty.
                    this.Structures = new List<StructureUserDB>();
                }
            }
            catch (Exception ex) {
                MessageBox.Show(@"Файл пользовательской БД поврежден или имеет неверный формат." + Environment.NewLine + Environment.NewLine + ex.Message + Environment.NewLine + Environment.NewLine + @"Проверьте настройки.", Res_Strings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                // Structures added before the exception stay in the list.
                return;
            }
        }

        /// <summary>
        /// Builds the version 2.0 shape from a version 1.1 block: five attributes, a FirstTable
        /// specification holding the items of both old tables, and an empty SecondTable
        /// specification. Only the first DocumentElement of each old table is read.
        /// </summary>
        private XElement ConvertFromOldStyleToNew(XElement old) {
            var newStyle = new XElement("Element",
                new XAttribute("type", old.Element("ObjectType").Value),
                new XAttribute("name", old.Element("Name").Value),
                new XAttribute("number", old.Element("Number").Value),
                new XAttribute("blockName", old.Element("BlockName").Value),
                new XAttribute("program", Res_Strings.extentionDataName));

            var spec1 = new XElement("Specification", new XAttribute("name", "FirstTable"));
            var spec2 = new XElement("Specification", new XAttribute("name", "SecondTable"));

            if (old.Element("Table_1").Descendants("DocumentElement").Any()) {
                foreach (var table1Part in old.Element("Table_1").Descendants("DocumentElement").First().Elements()) {
                    // A missing comment element becomes an empty comment attribute, which
                    // DeserializeStructure later reads unconditionally.
                    string userComment = table1Part.Element("comment") == null ? string.Empty : table1Part.Element("comment").Value;
                    spec1.Add(new XElement("Item",
                        new XAttribute("name", table1Part.Element("item_name").Value),
                        new XAttribute("count", table1Part.Element("item_count").Value),
                        new XAttribute("sendInSpecification", table1Part.Element("sendInSpecification").Value),
                        new XAttribute("comment", userComment)));
                }
            }

            if (old.Element("Table_2").Descendants("DocumentElement").Any()) {
                foreach (var part in old.Element("Table_2").Descendants("DocumentElement").First().Elements()) {
                    // A Table_2 item whose name is already in FirstTable is merged into that item:
                    // counts are summed with en-US parsing, e.g. "2" plus "1.5" gives "3.5", and
                    // the merged item's comment is cleared.
                    if (spec1.Elements("Item").Where(n => n.Attribute("name").Value == part.Element("item_name").Value).Any()) {
                        XElement el = spec1.Elements("Item").Where(n => n.Attribute("name").Value == part.Element("item_name").Value).First();
                        double val1 = Convert.ToDouble(el.Attribute("count").Value, new CultureInfo("en-US"));
                        double val2 = Convert.ToDouble(part.Element("item_count").Value, new CultureInfo("en-US"));
                        el.Attribute("count").Value = (val1 + val2).ToString(new CultureInfo("en-US"));
                        el.Attribute("comment").Value = string.Empty;
                    } else {
                        string userComment = part.Element("comment") == null ? string.Empty : part.Element("comment").Value;
                        spec1.Add(new XElement("Item",
                            new XAttribute("name", part.Element("item_name").Value),
                            new XAttribute("count", part.Element("item_count").Value),
                            new XAttribute("sendInSpecification", part.Element("sendInSpecification").Value),
                            new XAttribute("comment", userComment)));
                    }
                }
            }

            newStyle.Add(spec1);
            newStyle.Add(spec2);
            return newStyle;
        }

        /// <summary>
        /// Turns an Element node into a StructureUserDB. The name, type and blockName attributes
        /// are required, while the user value and override elements are optional and keep their
        /// defaults when absent.
        /// </summary>
        public static StructureUserDB DeserializeStructure(XElement xData) {
            if (xData == null) {
                throw new ArgumentNullException("xData");
            }

            var struc = new StructureUserDB {
                Name = xData.Attribute("name").Value,
                ObjectType = xData.Attribute("type").Value,
                BlockName = xData.Attribute("blockName").Value,
            };

            if (xData.Element("DescriptionUserValue") != null) {
                struc.DescriptionUserValue = xData.Element("DescriptionUserValue").Value;
            }

            if (xData.Element("ProjectUserValue") != null) {
                struc.ProjectUserValue = xData.Element("ProjectUserValue").Value;
            }

            if (xData.Element("DrawingUserValue") != null) {
                struc.DrawingUserValue = xData.Element("DrawingUserValue").Value;
            }

            if (xData.Element("OverrideDescription") != null) {
                // Convert.ToBoolean accepts "True" or "False" in any letter case and throws on any
                // other text.
                struc.OverrideDescription = Convert.ToBoolean(xData.Element("OverrideDescription").Value);
            }

            if (xData.Element("OverrideProject") != null) {
                struc.OverrideProject = Convert.ToBoolean(xData.Element("OverrideProject").Value);
            }

            if (xData.Element("OverrideDrawing") != null) {
                struc.OverrideDrawing = Convert.ToBoolean(xData.Element("OverrideDrawing").Value);
            }

            struc.Parts = new List<PartUserDB>();
            // Descendants collects Item nodes from every Specification, so items of both tables
            // end up in one list.
            foreach (var item in xData.Descendants("Item")) {
                PartUserDB userPart = new PartUserDB {
                    PartId = item.Attribute("name").Value,
                    Quantity = Convert.ToDouble(item.Attribute("count").Value, CultureInfo.GetCultureInfo("en-US")),
                    UseInTheBOM = Convert.ToBoolean(item.Attribute("sendInSpecification").Value),
                    Comment = item.Attribute("comment").Value,
                };

                // Repeated PartId values are merged by adding their quantities into the first
                // entry, whose UseInTheBOM and Comment are kept; items A with 2 and A with 3 give
                // one A with 5.
                if (struc.Parts.Where(n => n.PartId == userPart.PartId).Any()) {
                    struc.Parts.Where(n => n.PartId == userPart.PartId).First().Quantity += userPart.Quantity;
                }
                else {
                    struc.Parts.Add(userPart);
                }
            }

            return struc;
        }
    }
}
