/*
 * Builds a bill of materials from CAD objects, either as a flat numbered list or grouped under up
 * to three heading levels, then rounds quantities and attaches prices. CreateBillOfMaterials picks
 * the grouped or the plain builder. Both expand each object into its enabled parts through
 * GetAllEnabledParts, merge parts that share an Id, and turn them into Part records through
 * PartFactory before mapping them to rows. Preferences are read while building and decide the sort
 * order and whether comments are written. BomAsPlainText is a separate entry point that lists one
 * structure's parts as text.
 */
namespace QuaraVel.Application.Services {
    using Core.Entities;
    using Infrastructure.DataAccess;
    using Infrastructure.DataAccess.MainDbRepos;
    using HeadingMainDB = QuaraVel.Core.Entities.Models.MainDB.Heading;
    using Ninject;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Resources;
    using System.Collections;
    public class BomReportGenerator {
        public BomReportGenerator(IObjectTypeRepository typesOfObjectsRepository, HeadingRepository headingRepository, PartFactory partFactory, IPreferencesRepository preferencesRepository, PricelistRepository pricelistRepository, PartsPricesRepository partsPricesRepository, [Named("conductor")] IRounding rounding, [Named("part")] IRounding roundingForParts) {
            this.typesOfObjectsRepository = typesOfObjectsRepository;
            this.headingRepository = headingRepository;
            this.partFactory = partFactory;
            this.preferencesRepository = preferencesRepository;
            this.pricelistRepository = pricelistRepository;
            this.partsPricesRepository = partsPricesRepository;
            this.rounding = rounding;
            this.roundingForParts = roundingForParts;
        }

        /// <summary>
        /// Rows are built first, then every row's Quantity goes through the part rounding, then
        /// rows styled Leaf are priced. Pricing reads all part prices and all visible price lists
        /// once per call and indexes them by part id.
        /// </summary>
        public List<BomRowDTO> CreateBillOfMaterials(List<IQuaraVelCadObject> dwgObjects, bool groupByHeadings) {
            List<BomRowDTO> res = groupByHeadings ? CreateSemiFinishedGroupedBom(dwgObjects) : CreateSemiFinishedPlainBom(dwgObjects);
            foreach (BomRowDTO item in res)
                item.Quantity = roundingForParts.Round(item.Quantity);
            // Of the visible price lists holding a part, the one with the highest rating wins.
            var prices = partsPricesRepository.GetAll().Join(pricelistRepository.GetAll().Where(n => n.IsVisible), p => p.PricelistId, l => l.Id,
                (p, l) => new { p.PartId, l.Rating, Price = new Price { PriceListName = l.Name, Value = p.Price, CurrencyFormat = l.CurrencyFormat, PriceListDate = l.Date } }).ToLookup(n => n.PartId);
            foreach (BomRowDTO item in res) {
                if (item.Style == RowStyle.Leaf) {
                    // The lookup yields an empty sequence for an unknown id, so FirstOrDefault
                    // gives null and the row gets the not-found label. When two lists have equal
                    // Rating, join order decides, because OrderByDescending is stable.
                    var price = prices[item.Id].OrderByDescending(n => n.Rating).FirstOrDefault()?.Price;
                    if (price != null) {                    
                        item.Price = price.Value;
                        item.PriceListName = price.PriceListName;
                        item.PriceListDate = price.PriceListDate;
                        item.CurrencyFormat = price.CurrencyFormat;
                    } else {
                        // Only the label is set here; Price, date and currency format stay as the
                        // row was created.
                        item.PriceListName = Res_Strings.sp_priceNotFound;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Groups objects by ObjectType, maps each type to its first-level heading, and collects
        /// merged parts per heading. Several object types that map to the same heading share one
        /// list. Each first-level heading is then split by the parts' own default headings into
        /// second-level groups.
        /// </summary>
        private List<BomRowDTO> CreateSemiFinishedGroupedBom(List<IQuaraVelCadObject> dwgObjects) {
            var headingDictionary = new Dictionary<HeadingMainDB, List<PartCadModel>>();
            
            foreach (var structureGroup in dwgObjects.GroupBy(n => n.ObjectType)) {
                // An object type without a record, or a record without a heading, falls back to
                // heading id 0.
                int headingId =typesOfObjectsRepository.GetObjectTypeFromMainDB( structureGroup.Key)?.HeadingId ?? 0;
                var headingH1 = headingRepository.GetHeading(headingId);
                // The lookup matches by heading Id rather than by key reference. A missing entry
                // comes back as a default pair whose Key and Value are both null.
                var parts = headingDictionary.FirstOrDefault(n => n.Key.Id == headingH1.Id);
                List<PartCadModel> partsH1;
                if (parts.Key == null && parts.Value == null) {
                    partsH1 = new List<PartCadModel>();
                    headingDictionary.Add(headingH1, partsH1);
                } else {
                    partsH1 = parts.Value;
                }

                foreach (var dwgObject in structureGroup) {
                    foreach (var part in GetAllEnabledParts(dwgObject)) {
                        // Parts with the same Id are folded into the first one kept. For example,
                        // quantities 2 and 3 from two objects give one part with quantity 5, and
                        // both comments are joined by a newline.
                        var partWithSameId = partsH1.FirstOrDefault(n => n.Id == part.Id);
                        if (partWithSameId == null) {
                            partsH1.Add(part);
                        } else {
                            partWithSameId.Quantity += part.Quantity;
                            partWithSameId.Comment = BomHelper.CombineComments(partWithSameId.Comment, part.Comment, Environment.NewLine);
                        }
                    }
                }
            }

            var BOMResult = new List<BomRowDTO>();
            int headingNumH1 = 1;
            // First-level headings are numbered 1, 2, ... in order of their Order value, and each
            // gets a Header row.
            foreach (var headingH1 in headingDictionary.OrderBy(n => n.Key.Order)) {
                BOMResult.Add(CreateHeadingBomRowDTO(headingNumH1.ToString(), headingH1.Key.Name, RowStyle.Header));
                var headingGroup = new Dictionary<HeadingMainDB, List<Part>>();
                foreach (var partCm in headingH1.Value) {
                    var part = partFactory.GetPart(partCm);
                    // Second-level grouping uses the heading the part itself defaults to, which
                    // may or may not be the first-level heading.
                    var heading = headingRepository.GetHeading(part.Id_default_heading);
                    var parts = headingGroup.FirstOrDefault(n => n.Key.Id == heading.Id);
                    List<Part> partsInHeading;
                    if (parts.Key == null && parts.Value == null) {
                        partsInHeading = new List<Part>();
                        headingGroup.Add(heading, partsInHeading);
                    } else {
                        partsInHeading = parts.Value;
                    }
                    partsInHeading.Add(part);
                }

                var naturalComparator = new NaturalComparator();

                int headingNumH2 = 1;
                // Setting Order to 0 on the group whose heading is the first-level heading itself
                // moves it ahead of groups with a larger Order, so its parts come directly after
                // the header. This changes Order on that heading object.
                foreach (var item1 in headingGroup) {
                    if (item1.Key.Id == headingH1.Key.Id) {
                        item1.Key.Order = 0;
                    }
                }
                foreach (var headingH2 in headingGroup.OrderBy(n => n.Key.Order)) {
                    List<Part> orderedParts;
                    // The second OrderBy becomes the primary key. Because LINQ ordering is stable,
                    // parts with equal LongName stay in natural ID_element order.
                    if (preferencesRepository.GetPreferences().SortBomByDescription)
                        orderedParts = headingH2.Value.OrderBy(n => n.ID_element, naturalComparator).OrderBy(n => n.LongName, naturalComparator).ToList();
                    else
                        orderedParts = headingH2.Value.OrderBy(n => n.ID_element, naturalComparator).ToList();
                    // Parts sitting directly under their first-level heading are numbered like
                    // groups, for example 1.1 and 1.2, and each uses up a second-level number.
                    // Another heading then gets one Group row such as 1.3, and its parts become
                    // 1.3.1, 1.3.2.
                    if (headingH2.Key.Id == headingH1.Key.Id) {
                        foreach (var part in orderedParts) {
                            BOMResult.Add(MapPartToBomRowDTO(string.Format("{0}.{1}", headingNumH1, headingNumH2), part));
                            headingNumH2++;
                        }
                    } else {
                        BOMResult.Add(CreateHeadingBomRowDTO(string.Format("{0}.{1}", headingNumH1, headingNumH2), headingH2.Key.Name, RowStyle.Group));
                        int idH3 = 1;
                        foreach (var item in orderedParts) {
                            BOMResult.Add(MapPartToBomRowDTO(string.Format("{0}.{1}.{2}", headingNumH1, headingNumH2, idH3), item));
                            idH3++;
                        }
                        headingNumH2++;
                    }
                }
                headingNumH1++;
            }
            return BOMResult;
        }

        /// <summary>
        /// Flat variant: merges parts across all objects the same way as the grouped builder, then
        /// numbers them 1, 2, 3 in the chosen sort order with no header rows.
        /// </summary>
        private List<BomRowDTO> CreateSemiFinishedPlainBom(List<IQuaraVelCadObject> dwgObjects) {
            var parts = new List<PartCadModel>();
            foreach (var dwgObject in dwgObjects) {
                foreach (var part in GetAllEnabledParts(dwgObject)) {
                    var partWithSameId = parts.FirstOrDefault(n => n.Id == part.Id);
                    if (partWithSameId == null) {
                        parts.Add(part);
                    } else {
                        partWithSameId.Quantity += part.Quantity;
                        partWithSameId.Comment = BomHelper.CombineComments(partWithSameId.Comment, part.Comment, Environment.NewLine);
                    }
                }
            }

            var parts2 = new List<Part>();

            foreach (var item in parts) {
                parts2.Add(partFactory.GetPart(item));
            }
            var naturalComparator = new NaturalComparator();

            List<Part> orderedParts;
            if (preferencesRepository.GetPreferences().SortBomByDescription)
                orderedParts = parts2.OrderBy(n => n.ID_element, naturalComparator).OrderBy(n => n.LongName, naturalComparator).ToList();
            else
                orderedParts = parts2.OrderBy(n => n.ID_element, naturalComparator).ToList();

            var BOMResult = new List<BomRowDTO>();
            int idH1 = 1;
            foreach (var item in orderedParts) {
                BOMResult.Add(MapPartToBomRowDTO(string.Format("{0}", idH1), item));
                idH1++;
            }
            return BOMResult;
        }

        /// <summary>
        /// Copies part fields into a row and turns every null string into an empty one. Style is
        /// left at its default value.
        /// </summary>
        private BomRowDTO MapPartToBomRowDTO(string number, Part part) {
            var bomRowDTO = new BomRowDTO {
                Number = number == null ?
                    string.Empty : number,
                LongName = part.LongName == null ?
                    string.Empty : part.LongName,
                Id = part.ID_element == null ?
                    string.Empty : part.ID_element,
                Code = part.Code == null ?
                    string.Empty : part.Code,
                Supplier = part.Supplier == null ?
                    string.Empty : part.Supplier,
                Unit = part.Unit == null ?
                    string.Empty : part.Unit,
                Quantity = part.Quantity,
                Weight = part.Weight
            };
            // Preferences are read again for every row; when WriteCommentsToBOM is off, any part
            // comment is dropped.
            if (preferencesRepository.GetPreferences().WriteCommentsToBOM) {
                bomRowDTO.Comment =
                    part.Comment == null ?
                        string.Empty : part.Comment;
            } else {
                bomRowDTO.Comment =
                     string.Empty;
            }

            return bomRowDTO;
        }

        /// <summary>
        /// Header and Group rows carry only style, number and heading name, with no quantity or id.
        /// </summary>
        private BomRowDTO CreateHeadingBomRowDTO(string headingNumber, string headingName, RowStyle style) {
            var bomRowDTO = new BomRowDTO {
                Style = style,
                Number = headingNumber,
                LongName = headingName
            };
            return bomRowDTO;
        }

        /// <summary>
        /// Picks the specificator that matches the object's general type and casts the object to
        /// the matching model. Any other general type contributes no parts. Only the conductor
        /// specificator receives the conductor rounding and the preferences.
        /// </summary>
        private IEnumerable<PartCadModel> GetAllEnabledParts(IQuaraVelCadObject cadObject) {
            switch (cadObject.GeneralObjectType) {
                case SLGeneralType.Structure:
                    return new StructureSpecificator().GetAllEnabledParts((StructureCadModel)cadObject);
                case SLGeneralType.Conductor:
                    return new ConductorSpecificator(rounding, preferencesRepository).GetAllEnabledParts((ConductorCadModel)cadObject);
                case SLGeneralType.Trench:
                    return new TrenchSpecificator().GetAllEnabledParts((TrenchCadModel)cadObject);
                default:
                    return new List<PartCadModel>();
            }
        }

        /// <summary>
        /// Produces one line per part whose Part record has UseInTheBOM set, such as "A1 - 2 m" for
        /// ID_element A1, Quantity 2 and Unit m. Lines are joined with newlines, and a structure
        /// with no such parts yields an empty string. Unlike the BOM builders, this method neither
        /// merges nor rounds parts.
        /// </summary>
        public string BomAsPlainText(StructureCadModel structure) {
            var plainText = string.Empty;
            foreach (var pcm in structure.Parts) {
                var p = partFactory.GetPart(pcm);
                if (p.UseInTheBOM) {
                    if (!string.IsNullOrWhiteSpace(plainText))
                        plainText += Environment.NewLine;
                    plainText += string.Format("{0} - {1} {2}", p.ID_element, p.Quantity, p.Unit);
                }
            }
            return plainText;
        }

        private readonly IObjectTypeRepository typesOfObjectsRepository;
        private readonly HeadingRepository headingRepository;
        private readonly PartFactory partFactory;
        private readonly IPreferencesRepository preferencesRepository;
        private readonly PricelistRepository pricelistRepository;
        private readonly PartsPricesRepository partsPricesRepository;
        /// <summary>
        /// Rounding passed only to the conductor specificator.
        /// </summary>
        private readonly IRounding rounding;
        /// <summary>
        /// Rounding applied to every row's Quantity in CreateBillOfMaterials.
        /// </summary>
        private readonly IRounding roundingForParts;
    }
}
