/*
 * Stores a linear CAD object with its handle, lengths, parts and works, and converts it to and
 * from an XML element. The constructor reads the scalar elements, then merges Parts and then
 * Parts_1m entries into one Parts list keyed by Id, and appends Works. ToXElement writes the same
 * element names back so the output can be reloaded. The handle and Length_dwg are not written, so
 * callers supply them again on load. Numbers are read and written with en-US culture in both
 * directions, so a decimal point is used whatever the machine locale.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace QuaraVel.Core.Entities
{
    public class LinearObjCadModel : ISavableToCAD, IQuaraVelCadObject
    {
        public SLGeneralType GeneralObjectType => SLGeneralType.LinearObj;

        public string Handle { get; set; }

        public string Name { get; set; }
        /// <summary>
        /// A model made with the parameterless constructor has the type "other" and an empty Number
        /// until they are set.
        /// </summary>
        public string ObjectType { get; set; } = "other";

        public string Number { get; set; } = string.Empty;
        public double Length_dwg { get; set; }

        public double Length_redef { get; set; }

        public bool UseRedefLength { get; set; }

        public List<PartCadModel> Parts { get; set; } = new List<PartCadModel>();

        public List<WorkCadModel> Works { get; set; } = new List<WorkCadModel>();

        public string HeadingUserValue { get; set; } = string.Empty;

        public LinearObjCadModel() { }

        /// <summary>
        /// Throws ArgumentNullException for a null xData or a blank handle. The Name, Number,
        /// ObjectType, Length_redef, UseRedefLength, HeadingUserValue and Parts elements must
        /// exist, or reading .Value on a missing one throws NullReferenceException.
        /// </summary>
        public LinearObjCadModel(XElement xData, string handle, double length_dwg)
        {
            if (xData == null)
            {
                throw new ArgumentNullException(nameof(xData));
            }

            if (string.IsNullOrWhiteSpace(handle))
            {
                throw new ArgumentNullException(nameof(handle));
            }

            Handle = handle;
            Name = xData.Element("Name").Value;
            Number = xData.Element("Number").Value;
            ObjectType = xData.Element("ObjectType").Value;
            Length_dwg = length_dwg;
            // Parsing with en-US matches ToXElement, so text such as "1.5" reads as 1.5 even under
            // a comma-decimal locale.
            Length_redef = Convert.ToDouble(xData.Element("Length_redef").Value, CultureInfo.GetCultureInfo("en-US"));
            UseRedefLength = Convert.ToBoolean(xData.Element("UseRedefLength").Value);
            HeadingUserValue = xData.Element("HeadingUserValue").Value;


            // Parts sharing an Id are merged into one entry by summing quantities and joining
            // formulas, so each Id appears at most once.
            foreach (var xPart in xData.Element("Parts").Elements("Part"))
            {


                PartCadModel part = new PartCadModel
                {
                    Id = xPart.Attribute("name").Value,
                    Quantity = Convert.ToDouble(xPart.Attribute("quantity").Value, CultureInfo.GetCultureInfo("en-US")),
                    IsOn = Convert.ToBoolean(xPart.Attribute("sendInSpecification").Value),
                    Comment = xPart.Attribute("comment").Value
                };
                // With no formula attribute, the quantity text becomes the formula. For example,
                // quantity 2.5 gives "2.5", so a later merge still has a term for it.
                if (xPart.Attribute("formula") != null)
                {
                    part.Formula = xPart.Attribute("formula").Value;
                }
                else
                {
                    part.Formula = part.Quantity.ToString(CultureInfo.GetCultureInfo("en-US"));
                }

                PartCadModel fpart = Parts.FirstOrDefault(n => n.Id == part.Id);
                if (fpart == null)
                {
                    Parts.Add(part);
                }
                else
                {
                    // For example, two "A" entries with quantities 2 and 3 and no formulas end up
                    // as one entry with Quantity 5 and Formula "2+3".
                    fpart.Quantity += part.Quantity;
                    fpart.Formula = fpart.Formula + "+" + part.Formula;
                }
            }

            // Parts_1m is optional. Its quantity is used as a coefficient of L0 in the formula. It
            // runs after Parts so it can extend entries already loaded.
            if (xData.Element("Parts_1m") != null)
                foreach (var xPart in xData.Element("Parts_1m").Elements("Part"))
                {
                    PartCadModel part = new PartCadModel
                    {
                        Id = xPart.Attribute("name").Value,
                        Quantity = Convert.ToDouble(xPart.Attribute("quantity").Value, CultureInfo.GetCultureInfo("en-US")),
                        IsOn = Convert.ToBoolean(xPart.Attribute("sendInSpecification").Value),
                        Comment = xPart.Attribute("comment").Value
                    };
                    PartCadModel fpart = Parts.FirstOrDefault(n => n.Id == part.Id);
                    string strK = part.Quantity.ToString(CultureInfo.GetCultureInfo("en-US"));
                    if (fpart == null)
                    {
                        // For example, quantity 0.5 gives Formula "L0*0.5", while Quantity stays
                        // 0.5.
                        part.Formula = "L0*" + strK;
                        Parts.Add(part);
                    }
                    else
                    {
                        // Only the formula grows; Quantity is left as it was. For example, an
                        // entry "A" with Formula "2" becomes "2+L0*0.5" and keeps Quantity 2.
                        fpart.Formula = fpart.Formula + "+L0*" + strK;
                    }
                }

            // Works is optional, and entries are appended without merging, so works with the same
            // Id stay separate.
            if (xData.Element("Works") != null)
                foreach (var xWork in xData.Element("Works").Elements("Work"))
                {
                    WorkCadModel work = new WorkCadModel
                    {
                        Id = xWork.Element("Id").Value,
                        Formula = xWork.Element("Formula").Value,
                        Quantity = Convert.ToDouble(xWork.Element("Quantity").Value, CultureInfo.GetCultureInfo("en-US")),
                        IsOn = Convert.ToBoolean(xWork.Element("IsOn").Value, CultureInfo.GetCultureInfo("en-US"))
                    };

                    Works.Add(work);
                }
        }

        public XElement ToXElement()
        {
            XElement obj = new XElement("LinearObj");
            obj.Add(new XElement("Name", Name ?? string.Empty));
            obj.Add(new XElement("ObjectType", ObjectType ?? string.Empty));
            obj.Add(new XElement("Number", Number ?? string.Empty));
            obj.Add(new XElement("Length_redef", Length_redef.ToString(new CultureInfo("en-US"))));
            obj.Add(new XElement("UseRedefLength", UseRedefLength.ToString(new CultureInfo("en-US"))));
            obj.Add(new XElement("HeadingUserValue", HeadingUserValue ?? string.Empty));



            // Each part is written with its formula, so reloading keeps the formula as stored
            // instead of rebuilding it from the quantity. XAttribute throws ArgumentNullException
            // if a part's Id is null.
            XElement parts = new XElement("Parts");
            obj.Add(parts);
            foreach (PartCadModel part in Parts)
            {
                parts.Add(new XElement("Part", 
                    new XAttribute("name", part.Id), 
                    new XAttribute("formula", part.Formula ?? string.Empty),
                    new XAttribute("quantity", part.Quantity.ToString(new CultureInfo("en-US"))), 
                    new XAttribute("sendInSpecification", part.IsOn.ToString(new CultureInfo("en-US"))), 
                    new XAttribute("comment", part.Comment ?? string.Empty)));
            }

             

            XElement works = new XElement("Works");
            obj.Add(works);
            foreach (WorkCadModel work in Works)
            {
                works.Add(new XElement("Work",
                    new XElement("Id", work.Id),
                    new XElement("Formula", work.Formula ?? string.Empty),
                    new XElement("Quantity", work.Quantity.ToString(new CultureInfo("en-US"))),
                    new XElement("IsOn", work.IsOn.ToString(new CultureInfo("en-US")))));
            }

            // Written empty because Parts_1m entries were already folded into Parts with L0
            // formulas when the model was loaded.
            XElement parts1m = new XElement("Parts_1m");
            obj.Add(parts1m);


            return obj;
        }
    }
}
