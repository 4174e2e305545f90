/*
 * Collects a structure's switched-on parts with a non-zero quantity, merging parts that share an
 * id into one entry whose quantity is their sum.
 */
using System.Collections.Generic;
using System.Linq;
using QuaraVel.Core.Entities;

namespace QuaraVel.Application.Services
{
    public class StructureSpecificator : BaseSpecificator
    {
        public IEnumerable<PartCadModel> GetAllEnabledParts(StructureCadModel structure)
        {
            List<PartCadModel> allParts = new List<PartCadModel>();
            foreach (var part in structure.Parts.Where(n => n.IsOn && !(n.Quantity == 0)))
            {
                ClonePartToCollection(part, allParts);
            }
            
            return allParts;
        }
    }
}
