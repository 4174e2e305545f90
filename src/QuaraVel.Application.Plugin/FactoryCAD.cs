/*
 * Builds CAD-side models of drawing objects from the XML each entity carries and, for structure
 * blocks, from live data read off the block reference. CreateStructureCadModel takes name and
 * number from the XML and lets the SL_NUM and SL_NAME attributes override them. Inside a locked
 * transaction it reads the block name, position and dynamic properties, then fills optional
 * fields, parts and works from the XML. The conductor, trench and linear-object methods pass the
 * XML, the entity handle and a polyline length from CADUtils to the model constructors.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using QuaraVel.Core.Entities;
using QuaraVel.Infrastructure.DataAccess;
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace QuaraVel.Application.Plugin
{
  public class FactoryCAD
  {
    private readonly CADUtils cadUtils;
    private readonly StructureFactory structureFactory;

    public FactoryCAD(CADUtils cadUtils, StructureFactory structureFactory)
    {
      this.cadUtils = cadUtils;
      this.structureFactory = structureFactory;
    }

    /// <summary>
    /// Создает объект StructureCadModel из блока, расположенного в чертеже
    /// </summary>
    public StructureCadModel CreateStructureCadModel(ObjectId id)
    {
      // A missing XML payload throws at once. The name, number and type attributes must also
      // exist, because reading Value on an absent attribute throws.
      var xml_element = id.GetXMLfromCADEntity() ?? throw new Exception();
      var blockCadModel = new StructureCadModel
      {
        Handle = id.Handle.ToString(),
        Name = xml_element.Attribute("name").Value,
        Number = xml_element.Attribute("number").Value
      };

      // The transaction runs on the active document's database, so the id must belong to that
      // drawing. The lock covers every read of the block reference below.
      var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
      var ed = doc.Editor;

      using (var docLock = doc.LockDocument())
      {
        using (var trans = ed.Document.Database.TransactionManager.StartTransaction())
        {
          // The trailing true opens the reference even on a locked layer. The cast assumes the id
          // is a block reference.
          var blockReference = (BlockReference)trans.GetObject(id, OpenMode.ForRead, false, true);
          foreach (ObjectId attId in blockReference.AttributeCollection)
          {
            var attrRef = (AttributeReference)trans.GetObject(attId, OpenMode.ForRead, false, true);

            // Attributes override the XML values only when they hold non-blank text, so an empty
            // SL_NUM keeps the number taken from the XML.
            if (attrRef.Tag == "SL_NUM")
            {
              var text = attrRef.TextString;
              if (!string.IsNullOrWhiteSpace(text))
              {
                blockCadModel.Number = text.Trim();
              }
            }
            if (attrRef.Tag == "SL_NAME")
            {
              if (attrRef.IsMTextAttribute == true)
              {
                string mtext_content = attrRef.MTextAttribute.Contents;

                if (!string.IsNullOrWhiteSpace(mtext_content))
                {
                  // Strips MText width codes up to their semicolon, then turns paragraph breaks
                  // into newlines: \W0.8;Pump\PStation becomes Pump, a newline, Station. Trim runs
                  // before the replace, so a trailing \P still leaves a trailing newline.
                  string pattern = @"\\W.*?;";
                  blockCadModel.Name = Regex.Replace(mtext_content, pattern, string.Empty).Trim().Replace("\\P", Environment.NewLine);
                }
                blockCadModel.NameIsMTextAttribute = true;
              }
              else
              {
                var text = attrRef.TextString;
                if (!string.IsNullOrWhiteSpace(text))
                {
                  blockCadModel.Name = text.Trim();
                }
                blockCadModel.NameIsMTextAttribute = false;
              }
            }
          }

          // A dynamic block is named after its defining block record rather than the reference's
          // own block. In both branches a blank name falls back to the XML blockName attribute.
          if (blockReference.IsDynamicBlock)
          {
            ObjectId dynBlockId = blockReference.DynamicBlockTableRecord;
            BlockTableRecord dynBlock = (BlockTableRecord)dynBlockId.GetObject(OpenMode.ForRead);
            string blockName = dynBlock.Name;
            blockCadModel.BlockName = string.IsNullOrWhiteSpace(blockName) ? xml_element.Attribute("blockName").Value : blockName;
          }
          else
          {
            var blockName = blockReference.Name;
            blockCadModel.BlockName = string.IsNullOrWhiteSpace(blockName) ? xml_element.Attribute("blockName").Value : blockName;
          }

          blockCadModel.X = blockReference.Position.X;
          blockCadModel.Y = blockReference.Position.Y;
          blockCadModel.Z = blockReference.Position.Z;

          if (blockReference.IsDynamicBlock)
          {
            // Names are compared case-insensitively through ToUpper. Only an angular SL_ROTATION
            // becomes the rotation, and the as double? cast gives null if its value is not a
            // double. Other angular properties, SL_UNDERLINE and Origin are skipped. Everything
            // else is stored by name, and a later duplicate name overwrites an earlier one.
            foreach (DynamicBlockReferenceProperty prop in blockReference.DynamicBlockReferencePropertyCollection)
            {
              if (prop.PropertyName.ToUpper() == "SL_ROTATION" && prop.UnitsType == DynamicBlockReferencePropertyUnitsType.Angular)
              {
                blockCadModel.BlockRotation = prop.Value as double?;
              }
              else if (prop.PropertyName.ToUpper() != "SL_UNDERLINE" && prop.UnitsType != DynamicBlockReferencePropertyUnitsType.Angular)
              {
                if (prop.PropertyName.ToUpper() != "Origin".ToUpper())
                {
                  blockCadModel.DynProperties[prop.PropertyName] = prop.Value;
                }
              }
            }
          }
        }
      }

      // These optional elements are copied only when present. The Override flags go through
      // Convert.ToBoolean, which accepts True or False in any case and throws on other text.
      if (xml_element.Element("DescriptionUserValue") != null)
      {
        blockCadModel.DescriptionUserValue = xml_element.Element("DescriptionUserValue").Value;
      }
      if (xml_element.Element("ProjectUserValue") != null)
      {
        blockCadModel.ProjectUserValue = xml_element.Element("ProjectUserValue").Value;
      }
      if (xml_element.Element("DrawingUserValue") != null)
      {
        blockCadModel.DrawingUserValue = xml_element.Element("DrawingUserValue").Value;
      }
      if (xml_element.Element("OverrideDescription") != null)
      {
        blockCadModel.OverrideDescription = Convert.ToBoolean(xml_element.Element("OverrideDescription").Value);
      }
      if (xml_element.Element("OverrideProject") != null)
      {
        blockCadModel.OverrideProject = Convert.ToBoolean(xml_element.Element("OverrideProject").Value);
      }
      if (xml_element.Element("OverrideDrawing") != null)
      {
        blockCadModel.OverrideDrawing = Convert.ToBoolean(xml_element.Element("OverrideDrawing").Value);
      }
      if (xml_element.Element("SchemeSymbol") != null)
      {
        blockCadModel.SchemeSymbol = xml_element.Element("SchemeSymbol").Value;
      }
      if (xml_element.Element("HeadingUserValue") != null)
      {
        blockCadModel.HeadingUserValue = xml_element.Element("HeadingUserValue").Value;
      }

      blockCadModel.ObjectType = xml_element.Attribute("type").Value;

      // Descendants picks up Item elements at any depth. Quantities are parsed with en-US culture,
      // so 2.5 must be written with a dot.
      foreach (var element in xml_element.Descendants("Item"))
      {
        var part = new PartCadModel
        {
          Id = element.Attribute("name").Value,
          Quantity = Convert.ToDouble(element.Attribute("count").Value, CultureInfo.GetCultureInfo("en-US")),
          IsOn = Convert.ToBoolean(element.Attribute("sendInSpecification").Value),
          Comment = element.Attribute("comment").Value
        };
        if (element.Attribute("formula") != null)
        {
          part.Formula = element.Attribute("formula").Value;
        }
        else
        {
          part.Formula = part.Quantity.ToString(CultureInfo.GetCultureInfo("en-US")); // Формула - по умолчанию равна количеству, но с . вместо ,
        }

        // Items with the same name are merged by adding quantities and joining formulas, for
        // example counts 2 and 3 give one part of 5 with formula "2+3". The first item's flag and
        // comment are kept.
        var existedPart = blockCadModel.Parts.FirstOrDefault(n => n.Id == part.Id);
        if (existedPart != null)
        {
          existedPart.Quantity += part.Quantity;
          existedPart.Formula = existedPart.Formula + "+" + part.Formula;
        }
        else
        {
          blockCadModel.Parts.Add(part); // add only unique parts
        }
      }

      // WORKS
      if (xml_element.Element("Works") != null)
      {
        // Works are read only from direct Work children of Works. The id prefers Code and falls
        // back to Id. Unlike parts, works with the same id are not merged. IsOn keeps the model's
        // default when its element is absent.
        foreach (var element in xml_element.Element("Works").Elements("Work"))
        {
          var work = new WorkCadModel
          {
            Id = element.Element("Code")?.Value ?? element.Element("Id").Value,
            Quantity = Convert.ToDouble(element.Element("Quantity").Value, CultureInfo.GetCultureInfo("en-US"))
          };
          if (element.Element("IsOn") != null)
          {
            work.IsOn = Convert.ToBoolean(element.Element("IsOn").Value);
          }
          if (element.Element("Formula") != null)
          {
            work.Formula = element.Element("Formula").Value;
          }
          else
          {
            work.Formula = work.Quantity.ToString(CultureInfo.GetCultureInfo("en-US")); // Формула - по умолчанию равна количеству, но с . вместо ,
          }
          blockCadModel.Works.Add(work);
        }
      }

      return blockCadModel;
    }

    /// <summary>
    /// Throws when the entity has no XML. The conductor model gets the XML, the handle as text and
    /// the length that CADUtils reports for this entity.
    /// </summary>
    public ConductorCadModel CreateConductorCadModel(ObjectId id)
    {
      var xml_element = id.GetXMLfromCADEntity();
      if (xml_element == null)
      {
        throw new Exception();
      }
      var polylineLength = cadUtils.GetPolylineLength(id);
      return new ConductorCadModel(xml_element, id.Handle.ToString(), polylineLength);
    }

    /// <summary>
    /// Same steps as the conductor case, producing a trench model.
    /// </summary>
    public TrenchCadModel CreateTrenchCadModel(ObjectId id)
    {
      var xml_element = id.GetXMLfromCADEntity();
      if (xml_element == null)
      {
        throw new Exception();
      }
      var polylineLength = cadUtils.GetPolylineLength(id);
      return new TrenchCadModel(xml_element, id.Handle.ToString(), polylineLength);
    }

    /// <summary>
    /// Same steps again, producing a linear-object model.
    /// </summary>
    public LinearObjCadModel CreateLinearObjCadModel(ObjectId id)
    {
      var xml_element = id.GetXMLfromCADEntity(); 
      if (xml_element == null)
      {
        throw new Exception();
      }
      var polylineLength = cadUtils.GetPolylineLength(id);
      return new LinearObjCadModel(xml_element, id.Handle.ToString(), polylineLength);
    }
  }
}
