/*
 * Carries a conductor's data between XML extension data in the CAD drawing and the program: the
 * XElement constructor parses the stored values into properties, and ToXElement writes them back
 * under a "Conductor" root. Numbers are parsed and written with en-US culture, so decimal points
 * survive the round trip on any machine locale. The drawing length is not part of the XML; it is
 * passed to the constructor, and ToXElement leaves it out. Parts and Parts_1m are separate lists,
 * and each is merged by Id while reading.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace QuaraVel.Core.Entities
{
    public class ConductorCadModel : ISavableToCAD, IQuaraVelCadObject
    {
        public SLGeneralType GeneralObjectType { get { return SLGeneralType.Conductor; } }
        public string Handle { get; set; }
        public string Name { get; set; }
        public string ObjectType { get; set; }
        public double Length_dwg { get; set; }
        public double Length_redef { get; set; }
        public bool UseRedefLength { get; set; }
        public double AdditionalPercent { get; set; }
        public string Number { get; set; } = "0";
        public List<PartCadModel> Parts { get; set; } = new List<PartCadModel>();
        public List<PartCadModel> Parts_1m { get; set; } = new List<PartCadModel>();
        /// <summary> Цяло положително число. Стойност по подразбиране 1.</summary>
        public int Multiplier { get; set; } = 1;
        public double AdditionalLength1 { get; set; }
        public double AdditionalLength2 { get; set; }
        public string HeadingUserValue { get; set; } = string.Empty;
        public string Start { get; set; } = string.Empty;
        public string End { get; set; } = string.Empty;

        /// <summary>
        /// Leaves every property at its initializer, such as Number "0", Multiplier 1 and empty
        /// part lists, for building a conductor in code.
        /// </summary>
        public ConductorCadModel()
        {
        }

        /// <summary>
        /// Requires non-null xData and a non-blank handle. Name, Number, ObjectType and the numeric
        /// and boolean elements must exist, while a missing HeadingUserValue, Start or End becomes
        /// an empty string.
        /// </summary>
        public ConductorCadModel(XElement xData, string handle, double length_dwg)
        {
            if (xData == null) { throw new ArgumentNullException(nameof(xData)); }
            if (string.IsNullOrWhiteSpace(handle)) { throw new ArgumentNullException(nameof(handle)); }

            // An element stored as "PlineObject" is renamed to "Conductor" on the passed XElement
            // itself, so the caller sees the new name too.
            if (xData.Name == "PlineObject")
            {
                xData.Name = "Conductor";
            }


            Handle = handle;
            Name = xData.Element("Name").Value;
            Number = xData.Element("Number").Value;
            HeadingUserValue = xData.Element("HeadingUserValue")?.Value ?? string.Empty;
            ObjectType = xData.Element("ObjectType").Value;
            Length_dwg = length_dwg;
            // en-US parsing reads "2.5" as 2.5 even where the current culture uses a comma as the
            // decimal separator.
            Length_redef = Convert.ToDouble(xData.Element("Length_redef").Value, CultureInfo.GetCultureInfo("en-US"));
            // Accepts "True" or "False" in any case, which is what ToXElement writes for booleans.
            UseRedefLength = Convert.ToBoolean(xData.Element("UseRedefLength").Value);
            AdditionalPercent = Convert.ToDouble(xData.Element("AdditionalPercent").Value, CultureInfo.GetCultureInfo("en-US"));
            // Must be a whole-number string: "2" gives 2, while "1.5" makes Convert.ToInt32 throw
            // a FormatException.
            Multiplier = Convert.ToInt32(xData.Element("Multiplier").Value, CultureInfo.GetCultureInfo("en-US"));
            AdditionalLength1 = Convert.ToDouble(xData.Element("AdditionalLength1").Value, CultureInfo.GetCultureInfo("en-US"));
            AdditionalLength2 = Convert.ToDouble(xData.Element("AdditionalLength2").Value, CultureInfo.GetCultureInfo("en-US"));
            Start = xData.Element("Start") == null ? string.Empty : xData.Element("Start").Value;
            End = xData.Element("End") == null ? string.Empty : xData.Element("End").Value;

            // Both lists are read only when Parts exists, and in that case Parts_1m must also be
            // present.
            if (xData.Element("Parts") != null)
            {
                foreach (XElement item in xData.Element("Parts").Elements("Part"))
                {
                    var part = new PartCadModel
                    {
                        Id = item.Attribute("name").Value,
                        Quantity = Convert.ToDouble(item.Attribute("quantity").Value, CultureInfo.GetCultureInfo("en-US")),
                        IsOn = Convert.ToBoolean(item.Attribute("sendInSpecification").Value),
                        Comment = item.Attribute("comment").Value
                    };

                    // Duplicate Ids merge: two "X" entries with quantities 2 and 3 leave one part
                    // of quantity 5, keeping the first entry's IsOn and Comment.
                    PartCadModel foundPart = Parts.FirstOrDefault(n => n.Id == part.Id);

                    if (foundPart == null)
                    {
                        Parts.Add(part);
                    }
                    else
                    {
                        foundPart.Quantity += part.Quantity;
                    }
                }

                // Merged the same way but independently of Parts, so one Id may appear in both
                // lists.
                foreach (XElement item in xData.Element("Parts_1m").Elements("Part"))
                {
                    var part = new PartCadModel
                    {
                        Id = item.Attribute("name").Value,
                        Quantity = Convert.ToDouble(item.Attribute("quantity").Value, CultureInfo.GetCultureInfo("en-US")),
                        IsOn = Convert.ToBoolean(item.Attribute("sendInSpecification").Value),
                        Comment = item.Attribute("comment").Value
                    };

                    PartCadModel foundPart = Parts_1m.FirstOrDefault(n => n.Id == part.Id);

                    if (foundPart == null)
                    {
                        Parts_1m.Add(part);
                    }
                    else
                    {
                        foundPart.Quantity += part.Quantity;
                    }
                }
            }
        }

        /// <summary>
        /// Saves object data as Xml
        /// </summary>
        public XElement ToXElement()
        {
            // Elements are written in a fixed order. Length_dwg is omitted and must be supplied
            // again when this XML is read back.
            var conductor = new XElement("Conductor");
            conductor.Add(new XElement("Name", Name));
            conductor.Add(new XElement("ObjectType", ObjectType));
            conductor.Add(new XElement("Number", Number));
            // A null HeadingUserValue is written as an empty element, which the reader turns back
            // into an empty string.
            conductor.Add(new XElement("HeadingUserValue", HeadingUserValue ?? string.Empty));
            conductor.Add(new XElement("Length_redef", Length_redef.ToString(new CultureInfo("en-US"))));
            // Booleans are written as "True" or "False", which Convert.ToBoolean in the
            // constructor can read.
            conductor.Add(new XElement("UseRedefLength", UseRedefLength.ToString(new CultureInfo("en-US"))));
            conductor.Add(new XElement("AdditionalPercent", AdditionalPercent.ToString(new CultureInfo("en-US"))));
            conductor.Add(new XElement("Multiplier", Multiplier.ToString(new CultureInfo("en-US"))));
            conductor.Add(new XElement("AdditionalLength1", AdditionalLength1.ToString(new CultureInfo("en-US"))));
            conductor.Add(new XElement("AdditionalLength2", AdditionalLength2.ToString(new CultureInfo("en-US"))));
            conductor.Add(new XElement("Start", Start));
            conductor.Add(new XElement("End", End));

            // Parts and Parts_1m are written even when empty, so the reader finds Parts_1m
            // whenever Parts exists.
            var parts = new XElement("Parts");
            conductor.Add(parts);
            foreach (var p in Parts)
            {
                parts.Add(
                    new XElement("Part",
                        new XAttribute("name", p.Id),
                        new XAttribute("quantity", p.Quantity.ToString(new CultureInfo("en-US"))),
                        new XAttribute("sendInSpecification", p.IsOn.ToString(new CultureInfo("en-US"))),
                        new XAttribute("comment", p.Comment ?? string.Empty)
                    )
                );
            }

            var parts_1m = new XElement("Parts_1m");
            conductor.Add(parts_1m);
            foreach (var p in Parts_1m)
            {
                parts_1m.Add(
                    new XElement("Part",
                        new XAttribute("name", p.Id),
                        new XAttribute("quantity", p.Quantity.ToString(new CultureInfo("en-US"))),
                        new XAttribute("sendInSpecification", p.IsOn.ToString(new CultureInfo("en-US"))),
                        new XAttribute("comment", p.Comment ?? string.Empty)
                    )
                );
            }

            return conductor;
        }
    }
}
