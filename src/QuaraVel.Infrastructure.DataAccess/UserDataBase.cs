/*
 * Loads a user database stored as an XML file into memory, putting part records into Parts and
 * structure definitions into Structures. The constructor checks that the file exists, then runs
 * Initialize, which sets Version and reads parts, and then ReadStructures, which needs that
 * Version to pick the layout; calling them in the other order makes ReadStructures reject the
 * file. Version 1.1 structures are first rewritten into the 2.0 element shape by
 * ConvertFromOldStyleToNew, then go through the same DeserializeStructure path as 2.0 ones. Any
 * parse error surfaces as a plain Exception carrying a fixed message, with the cause as the inner
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Entities.Models.UserDB;
using Structure = QuaraVel.Core.Entities.Models.UserDB.Structure;
using QuaraVel.Resources;

namespace QuaraVel.Infrastructure.DataAccess
{
    [Obsolete]
    public class UserDatabase
    {
        private readonly string dbFilePath;

        /// <summary>
        /// One message is used for every load failure; the underlying cause is kept only as the
        /// inner exception.
        /// </summary>
        private const string ERR_MESSAGE = "Файл пользовательской БД поврежден или имеет неверный формат";

        public UserDatabase(string dbFilePath)
        {
            // The path is stored before the existence check; a missing file throws
            // FileNotFoundException before the lists are created.
            this.dbFilePath = dbFilePath;

            if (!File.Exists(dbFilePath))
            {
                throw new FileNotFoundException(Res_Strings.incorrectPathToUserDB);
            }

            Parts = new List<UserPart>();
            Structures = new List<Structure>();
            Initialize();
            ReadStructures();
        }

        public List<Structure> Structures
        {
            get;
            set;
        }

        public string Version
        {
            get;
            set;
        }

        public List<UserPart> Parts
        {
            get;
            set;
        }

        /// <summary>
        /// Reads the root's version element and every part from the file, loading it again from
        /// disk. Parts is not cleared here, so each call appends to the existing list. A missing
        /// version or userElements element, or a value that fails to convert, ends in the wrapped
        /// exception.
        /// </summary>
        public void Initialize()
        {
            try
            {
                var xData = XElement.Load(dbFilePath);
                Version = xData.Element("version").Value;

                // Parts sit at userElements, then any nested DocumentElement, then its direct
                // userElements children. Each such child yields one UserPart even when none of its
                // known child elements is present.
                foreach (var userElement in xData.Element("userElements").Descendants("DocumentElement"))
                {
                    foreach (var element in userElement.Elements("userElements"))
                    {
                        var userPart = new UserPart();

                        if (element.Element("id_element") != null)
                        {
                            userPart.Id = element.Element("id_element").Value;
                        }

                        if (element.Element("id_default_heading") != null)
                        {
                            // The integer conversion uses the current culture, unlike weight
                            // below.
                            userPart.Id_default_heading = Convert.ToInt32(element.Element("id_default_heading").Value);
                        }

                        if (element.Element("longName") != null)
                        {
                            userPart.LongName = element.Element("longName").Value;
                        }

                        if (element.Element("code") != null)
                        {
                            userPart.Code = element.Element("code").Value;
                        }

                        if (element.Element("originFactory") != null)
                        {
                            userPart.Supplier = element.Element("originFactory").Value;
                        }

                        if (element.Element("unit") != null)
                        {
                            userPart.Unit = element.Element("unit").Value;
                        }

                        if (element.Element("weight") != null)
                        {
                            // Weight is parsed with en-US, so "12.5" reads as 12.5 on any machine.
                            userPart.Weight = Convert.ToDouble(element.Element("weight").Value, new CultureInfo("en-US"));
                        }

                        Parts.Add(userPart);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ERR_MESSAGE, ex);
            }
        }

        /// <summary>
        /// Reads structures from the blocks element, choosing the layout by the Version set in
        /// Initialize. 2.0 files hold Element nodes, and 1.1 files hold BlockObject nodes that are
        /// converted first. Any other version, including a null one, throws.
        /// </summary>
        public void ReadStructures()
        {
            try
            {
                var xData = XElement.Load(dbFilePath);

                if (Version == "2.0")
                {
                    foreach (var xStructure in xData.Element("blocks").Elements("Element"))
                    {
                        Structures.Add(DeserializeStructure(xStructure));
                    }
                }
                else if (Version == "1.1")
                {
                    foreach (var xOldStructure in xData.Element("blocks").Elements("BlockObject"))
                    {
                        var xStructure = ConvertFromOldStyleToNew(xOldStructure);
                        Structures.Add(DeserializeStructure(xStructure));
                    }
                }
                else
                {
                    // This throw is caught just below and wrapped again, so the caller sees the
                    // fixed message with an inner exception carrying the same message.
                    throw new Exception(ERR_MESSAGE);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ERR_MESSAGE, ex);
            }
        }

        /// <summary>
        /// Rewrites one 1.1 BlockObject into a 2.0 Element. ObjectType, Name, Number and BlockName
        /// become attributes, plus a program attribute taken from resources. Rows of both old
        /// tables end up in the FirstTable specification, and SecondTable is added empty. Only the
        /// first DocumentElement under each table is read.
        /// </summary>
        private XElement ConvertFromOldStyleToNew(XElement old)
        {
            var newStructure = new XElement("Element",
                new XAttribute("type", old.Element("ObjectType").Value),
                new XAttribute("name", old.Element("Name").Value),
                new XAttribute("number", old.Element("Number").Value),
                new XAttribute("blockName", old.Element("BlockName").Value),
                new XAttribute("program", Res_Strings.extentionDataName));

            // Создаём таблицу 1 из старой структуры
            var specification = new XElement(
                "Specification",
                new XAttribute("name", "FirstTable"));

            // Берём первую таблицу и перемещаем её в первый раздел спецификации
            if (old.Element("Table_1").Descendants("DocumentElement").Any())
            {
                var table1 = old.Element("Table_1").Descendants("DocumentElement").First().Elements();

                foreach (var part in table1)
                {
                    var comment = part.Element("comment") == null
                        ? string.Empty
                        : part.Element("comment").Value;
                    specification.Add(new XElement(
                        "Item",
                        new XAttribute("name", part.Element("item_name").Value),
                        new XAttribute("count", part.Element("item_count").Value),
                        new XAttribute("sendInSpecification", part.Element("sendInSpecification").Value),
                        new XAttribute("comment", comment)));
                }
            }

            // Создаём таблицу 2 из старой структуры
            var specification2 = new XElement(
                "Specification",
                new XAttribute("name", "SecondTable"));

            // Берём вторую таблицу и добавляем её в первый раздел спецификации
            // Если такие материалы уже есть в первой таблице, то суммируем их количество
            if (old.Element("Table_2").Descendants("DocumentElement").Any())
            {
                var table2 = old.Element("Table_2").Descendants("DocumentElement").First().Elements();

                foreach (var part in table2)
                {
                    // The lookup runs against the growing FirstTable, so a name repeated inside
                    // Table_2 itself is also merged.
                    if (specification.Elements("Item").Where(n => n.Attribute("name").Value == part.Element("item_name").Value).Any())
                    {
                        // Если элемент уже есть в 1-й спецификации, то добавим 2-х :)
                        var temp = specification.Elements("Item").Where(n => n.Attribute("name").Value == part.Element("item_name").Value).First();

                        var tempCount = Convert.ToDouble(temp.Attribute("count").Value, new CultureInfo("en-US"));
                        var partCount = Convert.ToDouble(part.Element("item_count").Value, new CultureInfo("en-US"));

                        // Counts are summed in en-US: for example, 2 in Table_1 plus 1.5 in
                        // Table_2 gives the count "3.5". The merged item's comment is then
                        // cleared.
                        temp.Attribute("count").Value = (tempCount + partCount).ToString(new CultureInfo("en-US"));
                        temp.Attribute("comment").Value = string.Empty;
                    }
                    else
                    {
                        // Сформированный комментарий
                        var comment = part.Element("comment") == null
                            ? string.Empty
                            : part.Element("comment").Value;
                        specification.Add(new XElement(
                        "Item",
                        new XAttribute("name", part.Element("item_name").Value),
                        new XAttribute("count", part.Element("item_count").Value),
                        new XAttribute("sendInSpecification", part.Element("sendInSpecification").Value),
                        new XAttribute("comment", comment)));
                    }
                }
            }

            newStructure.Add(specification);
            // SecondTable stays empty, and DeserializeStructure reads Item nodes from every
            // section anyway.
            newStructure.Add(specification2);

            return newStructure;
        }

        /// <summary>
        /// Turns one 2.0-shaped Element into a Structure. The name, type and blockName attributes
        /// are required, and Id comes from name, not number. The user-value and override elements
        /// are optional, and Convert.ToBoolean accepts only "True" or "False" in any letter case.
        /// </summary>
        public static Structure DeserializeStructure(XElement xData)
        {
            if (xData == null)
            {
                throw new ArgumentNullException(nameof(xData));
            }

            var structure = new Structure();
            structure.Id = xData.Attribute("name").Value;
            structure.ObjectType = xData.Attribute("type").Value;
            structure.BlockName = xData.Attribute("blockName").Value;

            if (xData.Element("DescriptionUserValue") != null)
            {
                structure.DescriptionUserValue = xData.Element("DescriptionUserValue").Value;
            }

            if (xData.Element("ProjectUserValue") != null)
            {
                structure.ProjectUserValue = xData.Element("ProjectUserValue").Value;
            }

            if (xData.Element("DrawingUserValue") != null)
            {
                structure.DrawingUserValue = xData.Element("DrawingUserValue").Value;
            }

            if (xData.Element("OverrideDescription") != null)
            {
                structure.OverrideDescription = Convert.ToBoolean(xData.Element("OverrideDescription").Value);
            }

            if (xData.Element("OverrideProject") != null)
            {
                structure.OverrideProject = Convert.ToBoolean(xData.Element("OverrideProject").Value);
            }

            if (xData.Element("OverrideDrawing") != null)
            {
                structure.OverrideDrawing = Convert.ToBoolean(xData.Element("OverrideDrawing").Value);
            }

            structure.Parts = new List<StructurePart>();
            // Descendants collects Item nodes from every Specification section, so all tables
            // flatten into one Parts list. Each Item needs name, count, sendInSpecification and
            // comment attributes.
            foreach (var xStructurePart in xData.Descendants("Item"))
            {
                var userPart = new StructurePart
                {
                    PartId = xStructurePart.Attribute("name").Value,
                    Quantity = Convert.ToDouble(xStructurePart.Attribute("count").Value, CultureInfo.GetCultureInfo("en-US")),
                    UseInTheBOM = Convert.ToBoolean(xStructurePart.Attribute("sendInSpecification").Value),
                    Comment = xStructurePart.Attribute("comment").Value
                };

                // в пользовательской БД есть возможность дублировать элементы в структуре
                // поэтому, если есть ошибка в структуре, то объединим количественно :)
                if (structure.Parts.Where(n => n.PartId == userPart.PartId).Any())
                {
                    var part = structure.Parts.Where(n => n.PartId == userPart.PartId).First();
                    // For example, items A×2 then A×3 give one part A with quantity 5; the first
                    // item's UseInTheBOM and Comment are kept.
                    part.Quantity += userPart.Quantity;
                }
                else
                {
                    structure.Parts.Add(userPart);
                }
            }

            return structure;
        }
    }
}
