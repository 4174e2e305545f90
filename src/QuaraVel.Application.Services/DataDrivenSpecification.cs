/*
 * Turns drawing objects into bill-of-materials rows. BomConverter maps an object's own bill of
 * materials to numbered DTOs. BomCreator expands each CAD object into its enabled parts through a
 * specificator chosen by object kind, and merges parts that share an Id. It then either numbers
 * them in one flat list or nests them under headings taken from the object type and from each
 * part's default heading. CreateBillOfMaterials is the entry point: it builds the rows, rounds
 * quantities, then attaches prices from DAL to part rows.
 */
using QuaraVel.Core.Entities;
using QuaraVel.Infrastructure.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuaraVel.Application.Services
{
	/// <summary>
	/// Converts the rows an ISpecificable reports about itself, without any repository lookups.
	/// </summary>
	public class BomConverter
	{
		/// <summary>
		/// Every DTO starts with Number 0 and gets its real number in the second loop, so all rows
		/// are numbered 1..n with no gaps.
		/// </summary>
		public List<PartForBomDwgDTO> ToBomGOSTR211101(ISpecificable drawingObject)
		{
			var partForBomDwgs = new List<PartForBomDwgDTO>();

            foreach (var part in drawingObject.GetBillOfMaterials())
            {
                var partForBomDwg = new PartForBomDwgDTO()
                {
                    HeadingName = part.TargetHeaderName,
                    HeadingOrder = part.TargetHeaderOrder,
                    Number = 0,
                    Id = part.ID_element,
                    LongName = part.LongName,
                    Quantity = BomHelper.Round(part.Quantity),
                    Weight = part.Weight,
                    Comment = part.Comment
                };

                partForBomDwgs.Add(partForBomDwg);
            }

            // OrderBy is stable, so the second OrderBy makes HeadingOrder the primary key while
            // rows with equal HeadingOrder stay in Id order. For example, (HeadingOrder 2, Id
            // "B"), (1, "C") and (2, "A") are numbered C=1, A=2, B=3.
            int i = 1;
            foreach (var partForBomDwg in partForBomDwgs.OrderBy(n => n.Id).OrderBy(n => n.HeadingOrder))
            {
                partForBomDwg.Number = i;
                i++;
            }

            // The list keeps the order GetBillOfMaterials produced; only the Number values follow
            // the sorted order, because the loop above writes them onto the same DTO objects.
            return partForBomDwgs;
        }
	}

	/// <summary>
	/// Builds heading-structured or flat BOM rows from CAD objects. It uses the repositories to
	/// resolve headings and parts, DAL for prices, and rounding for conductor parts.
	/// </summary>
	public class BomCreator : IBomCreator
	{
        private readonly ITypesOfObjectsRepository typesOfObjectsRepository;
        private readonly HeadingRepository         headingRepository;
        private readonly PartRepository            partRepository;
        private readonly IPreferencesRepository    preferencesRepository;
        private readonly DAL dal;
        private readonly IRounding rounding;

		public BomCreator(ITypesOfObjectsRepository typesOfObjectsRepository, HeadingRepository headingRepository, PartRepository partRepository, IPreferencesRepository preferencesRepository, DAL dal, IRounding rounding)
		{
            this.typesOfObjectsRepository = typesOfObjectsRepository;
            this.headingRepository = headingRepository;
            this.partRepository = partRepository;
            this.preferencesRepository = preferencesRepository;
            this.dal = dal;
            this.rounding = rounding;
        }

        /// <summary>
        /// Quantities are rounded only after merging, so summed duplicates are rounded once rather
        /// than per occurrence.
        /// </summary>
        public List<BomRowDTO> CreateBillOfMaterials(List<IQuaraVelCadObject> dwgObjects, bool groupByHeadings)
		{
            var bom = groupByHeadings ? CreateSemiFinishedGroupedBom(dwgObjects) : CreateSemiFinishedPlainBom(dwgObjects);

            // Heading rows are rounded too; they keep whatever default Quantity BomRowDTO has.
            foreach (var row in bom)
            {
                row.Quantity = BomHelper.Round(row.Quantity);
            }

            foreach (var row in bom)
            {
                // Only rows whose Style is Part get a price lookup; heading rows built by
                // CreateHeadingBomRowDTO carry a heading style and are skipped.
                if (row.Style == BomRowDTO.Styles.Part)
                {
                    var price = dal.GetPriceOfElement(row.Id);

                    if (price != null)
                    {
                        row.Price = price.Value;
                        row.PriceListName = price.PriceListName;
                        row.PriceListDate = price.PriceListDate;
                        row.CurrencyFormat = price.CurrencyFormat;
                    }
                    else
                    {
                        // Price and the currency fields keep their defaults; only the price list
                        // name tells the reader that no price was found.
                        row.PriceListName = Resources.Res_Strings.sp_priceNotFound;
                    }
                }
            }

            return bom;
		}

        /// <summary>
        /// Two-level grouping. Objects are first bucketed by the heading of their object type, with
        /// parts merged by Id within each bucket. Inside each bucket the parts are regrouped by
        /// their own default heading.
        /// </summary>
        private List<BomRowDTO> CreateSemiFinishedGroupedBom(List<IQuaraVelCadObject> dwgObjects)
        {
            var structures = new Dictionary<HeadingMainDB, List<PartCadModel>>();

            foreach (var dwgObjectGroup in dwgObjects.GroupBy(n => n.ObjectType))
            {
                var typeOfDwgObject = typesOfObjectsRepository.GetTypeOfDwgObjectMainDB(dwgObjectGroup.Key);
                // An object type with no repository entry falls back to heading Id 0 rather than
                // being dropped.
                var headingId = typeOfDwgObject?.HeadingId ?? 0;
                var headingH1 = headingRepository.GetHeading(headingId);
                List<PartCadModel> parts;
                // The lookup matches by heading Id, so separate heading instances with the same Id
                // share one part list. A miss yields the default KeyValuePair, whose Key and Value
                // are both null.
                var currHeading = structures.FirstOrDefault(n => n.Key.Id == headingH1.Id);

                if (currHeading.Key == null && currHeading.Value == null)
                {
                    parts = new List<PartCadModel>();
                    structures.Add(headingH1, parts);
                }
                else
                {
                    parts = currHeading.Value;
                }

                // The same part Id can arrive from several objects under one heading. Those copies
                // collapse into the first instance, which accumulates the quantity. Parts under
                // different first-level headings are not merged with each other.
                foreach (var dwgObject in dwgObjectGroup)
                {
                    foreach (var part in GetAllEnabledParts(dwgObject))
                    {
                        var currPart = parts.FirstOrDefault(n => n.Id == part.Id);

                        if (currPart == null)
                        {
                            parts.Add(part);
                        }
                        else
                        {
                            currPart.Quantity += part.Quantity;
                            currPart.Comment = BomHelper.CombineComments(currPart.Comment, part.Comment, Environment.NewLine); // parameter separator = Environment.NewLine поскольку в документах, а не в интерфейсе программы
                        }
                    }
                }
            }

            var bom = new List<BomRowDTO>();
            int secondLevelHeadingCounter = 1;

            // First-level headings are emitted by their Order and numbered "1", "2", and so on.
            // The variable secondLevelHeadingCounter holds that number.
            foreach (var firstlevelHeading in structures.OrderBy(n => n.Key.Order))
            {
                bom.Add(CreateHeadingBomRowDTO(secondLevelHeadingCounter.ToString(), firstlevelHeading.Key.Name, BomRowDTO.Styles.FirstLevelHeading));

                // Regroups this heading's parts by each Part's Id_default_heading, using the same
                // Id-based lookup as above.
                var structures2 = new Dictionary<HeadingMainDB, List<Part>>();

                foreach (var part in firstlevelHeading.Value)
                {
                    var part1 = partRepository.GetPart(part);
                    var heading = headingRepository.GetHeading(part1.Id_default_heading);
                    List<Part> parts;
                    var       currHeading = structures2.FirstOrDefault(n => n.Key.Id == heading.Id);

                    if (currHeading.Key == null && currHeading.Value == null)
                    {
                        parts = new List<Part>();
                        structures2.Add(heading, parts);
                    }
                    else
                    {
                        parts = currHeading.Value;
                    }

                    parts.Add(part1);
                }

                var naturalComparator = new NaturalComparator();
                var thirdlevelHeadingCounter = 1;

                // A part whose default heading is the first-level heading itself gets Order 0, so
                // its group sorts ahead of headings with positive Order. This changes Order on
                // that heading object.
                foreach (var heading in structures2)
                {
                    if (heading.Key.Id == firstlevelHeading.Key.Id)
                    {
                        heading.Key.Order = 0;
                    }
                }

                foreach (var heading in structures2.OrderBy(n => n.Key.Order))
                {
                    // Parts belonging directly to the first-level heading get no sub-heading row
                    // and are numbered "n.m". They use up the same counter that later sub-headings
                    // use.
                    if (heading.Key.Id == firstlevelHeading.Key.Id)
                    {
                        foreach (var part in heading.Value.OrderBy(n => n.ID_element, naturalComparator))
                        {
                            bom.Add(MapPartToBomRowDTO($"{secondLevelHeadingCounter}.{thirdlevelHeadingCounter}", part));
                            thirdlevelHeadingCounter++;
                        }

                        continue;
                    }

                    // Any other heading becomes a sub-heading row "n.m", and its parts are
                    // numbered "n.m.k". For example, heading 2 with two own parts and one
                    // sub-heading of three parts gives rows 2, 2.1, 2.2, 2.3, 2.3.1, 2.3.2, 2.3.3.
                    bom.Add(CreateHeadingBomRowDTO($"{secondLevelHeadingCounter}.{thirdlevelHeadingCounter}", heading.Key.Name, BomRowDTO.Styles.SecondLevelHeading));

                    var numPartStartsFromOne = 1;

                    foreach (var part in heading.Value.OrderBy(n => n.ID_element, naturalComparator))
                    {
                        bom.Add(MapPartToBomRowDTO($"{secondLevelHeadingCounter}.{thirdlevelHeadingCounter}.{numPartStartsFromOne}", part));
                        numPartStartsFromOne++;
                    }

                    thirdlevelHeadingCounter++;
                }

                secondLevelHeadingCounter++;
            }

            return bom;
        }

        /// <summary>
        /// A flat BOM: parts from all objects are merged by Id regardless of heading, then numbered
        /// 1..n.
        /// </summary>
        private List<BomRowDTO> CreateSemiFinishedPlainBom(List<IQuaraVelCadObject> dwgObjects)
        {
            var parts = new List<PartCadModel>();

            foreach (var dwgObject in dwgObjects)
            {
                foreach (var part in GetAllEnabledParts(dwgObject))
                {
                    // Merging keeps the first occurrence and adds later quantities into it, so the
                    // row count equals the number of distinct part Ids.
                    var currPart = parts.FirstOrDefault(n => n.Id == part.Id);

                    if (currPart == null)
                    {
                        parts.Add(part);
                    }
                    else
                    {
                        currPart.Quantity += part.Quantity;
                        currPart.Comment = BomHelper.CombineComments(currPart.Comment, part.Comment, Environment.NewLine); // parameter separator = Environment.NewLine поскольку в документах, а не в интерфейсе программы
                    }
                }
            }

            var bom = new List<BomRowDTO>();
            int rowCounter = 1;
            var naturalComparator = new NaturalComparator();

            // This sorts by the CAD model's Id, whereas the grouped variant sorts by the
            // repository Part's ID_element.
            foreach (var partModel in parts.OrderBy(n => n.Id, naturalComparator))
            {
                var part = partRepository.GetPart(partModel);

                bom.Add(MapPartToBomRowDTO(string.Format("{0}", rowCounter), part));
                rowCounter++;
            }

            return bom;
        }

        /// <summary>
        /// Null text fields become empty strings. Style is not set here, so part rows keep
        /// BomRowDTO's default Style.
        /// </summary>
        private BomRowDTO MapPartToBomRowDTO(string number, Part part)
        {
            BomRowDTO row = new BomRowDTO()
            {
                Number = number ?? String.Empty,
                LongName = part.LongName ?? String.Empty,
                Id = part.ID_element ?? String.Empty,
                Code = part.Code ?? String.Empty,
                Supplier = part.Supplier ?? String.Empty,
                Unit = part.Unit ?? String.Empty,
                Quantity = part.Quantity,
                Weight = part.Weight
            };

            // Preferences are read again for every row, so a change in WriteCommentsToBOM affects
            // rows created after it.
            if (preferencesRepository.GetPreferences().WriteCommentsToBOM)
            {
                row.Comment = part.Comment ?? String.Empty;
            }
            else
            {
                row.Comment = string.Empty;
            }

            return row;
        }

        /// <summary>
        /// Builds a heading row that carries only style, number and name; all other fields stay at
        /// their defaults.
        /// </summary>
        private BomRowDTO CreateHeadingBomRowDTO(string headingNumber, string headingName, BomRowDTO.Styles style)
        {
            return new BomRowDTO
            {
                Style = style,
                Number = headingNumber,
                LongName = headingName
            };
        }

        /// <summary>
        /// Each object's own cast type is required: an object whose GeneralObjectType does not
        /// match its class throws InvalidCastException. Only the conductor specificator needs
        /// rounding and preferences.
        /// </summary>
        private IEnumerable<PartCadModel> GetAllEnabledParts(IQuaraVelCadObject cadObject)
        {
            switch (cadObject.GeneralObjectType)
            {
                case GeneralObjectType.Structure:
                    return new StructureSpecificator((StructureCadModel)cadObject).GetAllEnabledParts();

                case GeneralObjectType.Conductor:
                    return new ConductorSpecificator((ConductorCadModel)cadObject, rounding, preferencesRepository).GetAllEnabledParts();

                case GeneralObjectType.Trench:
                    return new TrenchSpecificator((TrenchCadModel)cadObject).GetAllEnabledParts();

                // Unrecognised object kinds add no parts, and so add no rows.
                default:
                    return new List<PartCadModel>();
            }
        }

        /// <summary>
        /// Lists one structure's parts as lines of the form "ID - quantity unit", such as "A1 - 2
        /// pcs". Only parts marked UseInTheBOM are listed, with no merging of equal Ids and no
        /// rounding. An empty string means no part qualified.
        /// </summary>
        public string BomAsPlainText(StructureCadModel structure)
        {
            var text = string.Empty;

            foreach (var part in structure.Parts)
            {
                var element = partRepository.GetPart(part);

                if (element.UseInTheBOM)
                {
                    // The separator is added before every line except the first, so the text has
                    // no trailing newline.
                    if (!string.IsNullOrWhiteSpace(text))
                    {
                        text += Environment.NewLine;
                    }

                    text += string.Format("{0} - {1} {2}", element.ID_element, element.Quantity, element.Unit);
                }
            }

            return text;
        }
    }
}
