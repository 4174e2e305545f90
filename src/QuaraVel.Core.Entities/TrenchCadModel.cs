/*
 * Maps one trench between its in-memory form and XML. The XML constructor reads scalar fields with
 * en-US number parsing, then fills the part lists from one of two layouts: a Parts plus Parts_1m
 * pair, or a single Materials block whose entries all go to Parts_1m. ToXElement writes back only
 * the first layout, so a trench loaded from the Materials form is saved in the newer form.
 * Length_dwg comes from the caller rather than the XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace QuaraVel.Core.Entities
{
    public class TrenchCadModel : ISavableToCAD, IQuaraVelCadObject
    {
        /// <summary>
        /// Fixed per type, and unlike ObjectType it has no setter.
        /// </summary>
        public SLGeneralType GeneralObjectType => SLGeneralType.Trench;
        public string Handle { get; set; }
        public string ObjectType { get; set; } = "trench";
        public string Name { get; set; }
        public string Number { get; set; } = "ТК-1";
        public double Length_dwg { get; set; }
        public double Length_redef { get; set; }
        public bool UseRedefLength { get; set; }
        public double Width { get; set; }
        public double Depth { get; set; }
        public string Underlayer { get; set; } = "Песок";
        /// <summary>
        /// Stored in XML under the element name SandLlayer, both when reading and when writing.
        /// </summary>
        public double UnderllayerThickness { get; set; } = 0.3;
        public int TiltAngle { get; set; }
        public bool IsStandard { get; set; }
        public bool SplitDigging { get; set; }
        public string HeadingUserValue { get; set; } = string.Empty;
        public List<PartCadModel> Parts { get; set; } = new List<PartCadModel>();
        public List<PartCadModel> Parts_1m { get; set; } = new List<PartCadModel>();
        
        public TrenchCadModel()
        {

        }

        /// <summary>
        /// Leaves every other property at its initializer value, such as the default Number and the
        /// empty part lists.
        /// </summary>
        public TrenchCadModel(bool isStandard, bool splitDigging)
        {
            IsStandard = isStandard;
            SplitDigging = splitDigging;
        }

        /// <summary>
        /// Every scalar element except HeadingUserValue must exist, because .Value is read straight
        /// from the result of Element. A missing one throws NullReferenceException and a malformed
        /// number throws FormatException. Underlayer, SplitDigging and ObjectType are not read here
        /// and keep their initializer values.
        /// </summary>
        public TrenchCadModel(XElement xData, string handle, double length_dwg)
        {
            if (xData == null) { throw new ArgumentNullException(nameof(xData)); }
            if (string.IsNullOrWhiteSpace(handle)) { throw new ArgumentNullException(nameof(handle)); }

            // An element named TrenchObject is accepted and renamed in place, which also changes
            // the caller's XElement.
            if(xData.Name == "TrenchObject")
            {
                xData.Name = "Trench";
            }

            Handle                      = handle;
            Name                        = xData.Element("Name").Value;
            Number                      = xData.Element("Number").Value;
            HeadingUserValue            = xData.Element("HeadingUserValue")?.Value ?? string.Empty;
            Length_dwg                  = length_dwg;
            // Numbers use en-US, so a stored value like 0.75 parses with a dot whatever the
            // machine's culture is, matching how ToXElement writes them.
            Length_redef                = Convert.ToDouble(xData.Element("Length_redef").Value, System.Globalization.CultureInfo.GetCultureInfo("en-US"));
            UseRedefLength              = Convert.ToBoolean(xData.Element("UseRedefLength").Value);
            Width                       = Convert.ToDouble(xData.Element("Width").Value, System.Globalization.CultureInfo.GetCultureInfo("en-US"));
            Depth                       = Convert.ToDouble(xData.Element("Depth").Value, System.Globalization.CultureInfo.GetCultureInfo("en-US"));
            UnderllayerThickness        = Convert.ToDouble(xData.Element("SandLlayer").Value, System.Globalization.CultureInfo.GetCultureInfo("en-US"));
            TiltAngle                   = Convert.ToInt32(xData.Element("TiltAngle").Value, System.Globalization.CultureInfo.GetCultureInfo("en-US"));
            IsStandard                  = Convert.ToBoolean(xData.Element("IsStandard").Value, System.Globalization.CultureInfo.GetCultureInfo("en-US"));

            // Exactly one of Parts and Materials must be present; having both or neither falls
            // through to the exception below.
            if (xData.Element("Parts") != null && xData.Element("Materials") == null)
            {
                foreach (var xPart in xData.Element("Parts").Elements("Part"))
                {
                    PartCadModel part = new PartCadModel()
                    {
                        Id = xPart.Attribute("name").Value,
                        Quantity = Convert.ToDouble(xPart.Attribute("quantity").Value, System.Globalization.CultureInfo.GetCultureInfo("en-US")),
                        IsOn = Convert.ToBoolean(xPart.Attribute("sendInSpecification").Value),
                        Comment = xPart.Attribute("comment").Value,
                    };
                    // Duplicate ids are merged: two Part entries named A with quantities 2 and 3
                    // become one part of quantity 5, keeping the first entry's IsOn and Comment.
                    var existingPart = Parts.FirstOrDefault(n => n.Id == part.Id);
                    if (existingPart == null)
                    {
                        Parts.Add(part);
                    }
                    else
                    {
                        existingPart.Quantity = existingPart.Quantity + part.Quantity;
                    }
                }

                // In this layout Parts_1m is required as well; if it is missing, Element returns
                // null and the loop throws.
                foreach (var xPart in xData.Element("Parts_1m").Elements("Part"))
                {
                    PartCadModel part = new PartCadModel()
                    {
                        Id = xPart.Attribute("name").Value,
                        Quantity = Convert.ToDouble(xPart.Attribute("quantity").Value, System.Globalization.CultureInfo.GetCultureInfo("en-US")),
                        IsOn = Convert.ToBoolean(xPart.Attribute("sendInSpecification").Value),
                        Comment = xPart.Attribute("comment").Value,
                    };
                    var existingPart = Parts_1m.FirstOrDefault(n => n.Id == part.Id);
                    if (existingPart == null)
                    {
                        Parts_1m.Add(part);
                    }
                    else
                    {
                        existingPart.Quantity = existingPart.Quantity + part.Quantity;
                    }
                }
            }
            else if (xData.Element("Parts") == null && xData.Element("Materials") != null )
            {
                // Descendants matches Materials elements at any depth below the outer block. Each
                // entry takes its name from a child element but its count, flag and comment from
                // attributes.
                foreach (var xPart in xData.Element("Materials").Descendants("Materials"))
                {
                    PartCadModel part = new PartCadModel()
                    {
                        Id = xPart.Element("item_name").Value,
                        Quantity = Convert.ToDouble(xPart.Attribute("item_count").Value, System.Globalization.CultureInfo.GetCultureInfo("en-US")),
                        IsOn = Convert.ToBoolean(xPart.Attribute("sendInSpecification").Value),
                        Comment = xPart.Attribute("comment").Value,
                    };
                    // Entries of this layout are all put into Parts_1m and merged by id the same
                    // way.
                    var existingPart = Parts_1m.FirstOrDefault(n => n.Id == part.Id);
                    if (existingPart == null)
                    {
                        Parts_1m.Add(part);
                    }
                    else
                    {
                        existingPart.Quantity = existingPart.Quantity + part.Quantity;
                    }
                }
            }
            else
            {
                throw new Exception("Не удалось распознать формат Траншеи");
            }
        }
        /// <summary>
        /// Builds a new Trench element in the layout the XML constructor checks first, so a saved
        /// trench loads back through the Parts branch. Length_dwg is not written; the reader takes
        /// it from its length_dwg argument.
        /// </summary>
        public XElement ToXElement()
        {
            XElement xTrench = new XElement("Trench");
            xTrench.Add(new XElement("Name", Name));
            xTrench.Add(new XElement("ObjectType", ObjectType));
            xTrench.Add(new XElement("Number", Number));
            // Null is written as an empty string here and for part comments, so reading back
            // yields empty text rather than null.
            xTrench.Add(new XElement("HeadingUserValue", HeadingUserValue ?? string.Empty));
            xTrench.Add(new XElement("Length_redef", Length_redef.ToString(new System.Globalization.CultureInfo("en-US"))));
            xTrench.Add(new XElement("UseRedefLength", UseRedefLength.ToString(new System.Globalization.CultureInfo("en-US"))));
            xTrench.Add(new XElement("Width", Width.ToString(new System.Globalization.CultureInfo("en-US"))));
            xTrench.Add(new XElement("Depth", Depth.ToString(new System.Globalization.CultureInfo("en-US"))));
            xTrench.Add(new XElement("SandLlayer", UnderllayerThickness.ToString(new System.Globalization.CultureInfo("en-US"))));
            xTrench.Add(new XElement("TiltAngle", TiltAngle.ToString(new System.Globalization.CultureInfo("en-US"))));
            // Written without a culture, so XElement stores lowercase true or false;
            // Convert.ToBoolean accepts these as well as the True and False from bool.ToString.
            xTrench.Add(new XElement("IsStandard", IsStandard));

            // The Parts and Parts_1m containers are always added, even when empty, so saved data
            // never lacks the Parts_1m element the reader needs.
            XElement xParts = new XElement("Parts");
            xTrench.Add(xParts);
            foreach (var p in Parts)
            {
                xParts.Add(new XElement("Part",
                                            new XAttribute("name", p.Id),
                                            new XAttribute("quantity", p.Quantity.ToString(new System.Globalization.CultureInfo("en-US"))),
                                            new XAttribute("sendInSpecification", p.IsOn.ToString(new System.Globalization.CultureInfo("en-US"))),
                                            new XAttribute("comment", p.Comment??string.Empty)));
            }

            XElement xParts_1m = new XElement("Parts_1m");
            xTrench.Add(xParts_1m);
            foreach (var p in Parts_1m)
            {
                xParts_1m.Add(new XElement("Part",
                                            new XAttribute("name", p.Id),
                                            new XAttribute("quantity", p.Quantity.ToString(new System.Globalization.CultureInfo("en-US"))),
                                            new XAttribute("sendInSpecification", p.IsOn.ToString(new System.Globalization.CultureInfo("en-US"))),
                                            new XAttribute("comment", p.Comment ?? string.Empty)));
            }

            return xTrench;
        }
    }
}
