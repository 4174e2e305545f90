/*
 * Builds numbered bill-of-materials rows from a structure's parts. Parts marked for the BOM with a
 * non-zero quantity are merged by ID_element through the base class. Each merged part becomes one
 * DTO, with its summed quantity rounded by the injected part rounding. The DTOs are then numbered
 * by heading order.
 */
using System.Collections.Generic;
using System.Linq;
using Ninject;
using QuaraVel.Core.Entities;

namespace QuaraVel.Application.Services
{
    public class BomDwgReportGenerator : BaseSpecificator
    {
        private readonly IRounding roundingForParts;

        public BomDwgReportGenerator([Named("part")]IRounding roundingForParts)
        {
            this.roundingForParts = roundingForParts;
        }

        public List<PartForBomDwgDTO> MakeReportDTO(Structure structure)
        {
            List<PartForBomDwgDTO> partForBomDtoList = new List<PartForBomDwgDTO>();

            foreach (Part p in GetAllEnabledParts(structure))
            {
                var bomElement = new PartForBomDwgDTO
                {
                    HeadingName = p.TargetHeaderName,
                    HeadingOrder = p.TargetHeaderOrder,
                    Number = 0,
                    Id = p.ID_element,
                    LongName = p.LongName,
                    Quantity = roundingForParts.Round(p.Quantity),
                    Weight = p.Weight,
                    Comment = p.Comment
                };

                partForBomDtoList.Add(bomElement);
            }

            int i = 1;
            // The second OrderBy re-sorts by HeadingOrder, and because the sort is stable it keeps
            // Id order within equal headings, so numbers run by heading and then by Id. The
            // returned list itself stays in merge order.
            foreach (var element in partForBomDtoList.OrderBy(n => n.Id).OrderBy(n => n.HeadingOrder))
            {
                element.Number = i;
                i++;
            }

            return partForBomDtoList;
        }

        private IEnumerable<Part> GetAllEnabledParts(Structure structure)
        {
            List<Part> allParts = new List<Part>();
            foreach (var part in structure.Parts.Where(n => n.UseInTheBOM && !(n.Quantity == 0)))
            {
                ClonePartToCollection(part, allParts);
            }

            return allParts;
        }
    }
}
