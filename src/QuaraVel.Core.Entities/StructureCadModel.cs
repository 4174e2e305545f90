/*
 * Holds a structure block's data taken from a CAD drawing and writes it to XML extension data
 * through ToXElement. The root is an "Element" with type, name and number attributes. It is
 * followed by the user override values, a "FirstTable" Specification with parts sorted by Id, an
 * empty "SecondTable" Specification, and a "Works" element listing each work. Position, rotation,
 * BlockName, NameIsMTextAttribute and DynProperties stay in memory only, because ToXElement does
 * not write them.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using QuaraVel.Resources;

namespace QuaraVel.Core.Entities
{
    public class StructureCadModel : ISavableToCAD, IQuaraVelCadObject
    {
        public SLGeneralType GeneralObjectType { get { return SLGeneralType.Structure; } }
        public string Handle { get; set; }
        public string BlockName { get; set; }
        public double? BlockRotation { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public bool NameIsMTextAttribute { get; set; }
        /// <summary> Values of the block's dynamic properties by name, as read from the drawing. </summary>
        public Dictionary<string, object> DynProperties { get; } = new Dictionary<string, object>();


        /// <summary> Достига до името на типа на обекта </summary>
        public string ObjectType { get; set; }

        /// <summary>
        /// Достига до името на обекта от .dwg файла
        /// </summary>
        public string Name { get; set; }
        public string Number { get; set; }

        #region Потребителски стойности (за бланката)
        public string DescriptionUserValue { get; set; }
        public string ProjectUserValue { get; set; }
        public string DrawingUserValue { get; set; }
        public bool OverrideDescription { get; set; }
        public bool OverrideProject { get; set; }
        public bool OverrideDrawing { get; set; }
        public string HeadingUserValue { get; set; } = string.Empty;
        #endregion

        public List<PartCadModel> Parts { get; set; }
        public List<WorkCadModel> Works { get; set; }
        public string SchemeSymbol { get; set; } = "defaultBlock";

        /// <summary>
        /// Starts Parts and Works as empty lists so ToXElement can iterate them without checks;
        /// Number and the user values stay null until set.
        /// </summary>
        public StructureCadModel()
        {
            Parts = new List<PartCadModel>();
            Works = new List<WorkCadModel>();
        }

        /// <summary>
        /// Saves object data as Xml
        /// </summary>
        public XElement ToXElement()
        {
            // Null strings are replaced with empty ones because XAttribute rejects a null value.
            var element = new XElement("Element",
                new XAttribute("type", ObjectType ?? string.Empty),
                new XAttribute("name", Name ?? string.Empty),
                new XAttribute("number", Number ?? string.Empty),
                new XAttribute("blockName", "NOT USED"),
                new XAttribute("program", Res_Strings.extentionDataName)
            );

            element.Add(new XElement("DescriptionUserValue", DescriptionUserValue ?? string.Empty));
            element.Add(new XElement("ProjectUserValue", ProjectUserValue ?? string.Empty));
            element.Add(new XElement("DrawingUserValue", DrawingUserValue ?? string.Empty));
            // XElement converts these bools itself, giving lowercase "true" or "false", unlike the
            // "True" or "False" written for sendInSpecification below.
            element.Add(new XElement("OverrideDescription", OverrideDescription));
            element.Add(new XElement("OverrideProject", OverrideProject));
            element.Add(new XElement("OverrideDrawing", OverrideDrawing));
            element.Add(new XElement("SchemeSymbol", SchemeSymbol ?? string.Empty));
            element.Add(new XElement("HeadingUserValue", HeadingUserValue ?? string.Empty));

            var parts = new XElement("Specification", new XAttribute("name", "FirstTable"));
            // This Specification is added with no children; work data goes into the separate Works
            // element instead.
            var works = new XElement("Specification", new XAttribute("name", "SecondTable"));

            // Sorting by Id makes the output order independent of list order. Each quantity is
            // written with en-US culture, so 1.5 becomes "1.5".
            foreach (var p in Parts.OrderBy(n => n.Id))
            {
                parts.Add(new XElement("Item",
                    new XAttribute("name", p.Id),
                    new XAttribute("count", p.Quantity.ToString(new CultureInfo("en-US"))),
                    new XAttribute("sendInSpecification", p.IsOn.ToString(new CultureInfo("en-US"))),
                    new XAttribute("comment", p.Comment ?? string.Empty)
                ));
            }

            element.Add(parts);
            element.Add(works);

            var oldWorks = new XElement("Works");

            // Works keep list order and save only Id and Quantity; Formula and IsOn are not
            // written.
            foreach (var w in Works)
            {
                oldWorks.Add(new XElement("Work",
                    new XElement("Id", w.Id),
                    new XElement("Quantity", w.Quantity.ToString(new CultureInfo("en-US")))
                ));
            }

            element.Add(oldWorks);

            return element;
        }
    }
}
