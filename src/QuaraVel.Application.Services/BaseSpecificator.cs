/*
 * Merges parts into a target list by id. The first part with a given id is added as a clone. Later
 * parts with that id only add their quantity to that entry, so its other fields, such as the
 * comment, stay those of the first part.
 */
using System.Collections.Generic;
using System.Linq;
using QuaraVel.Core.Entities;

namespace QuaraVel.Application.Services
{
    public abstract class BaseSpecificator
    {
        protected void ClonePartToCollection(PartCadModel part, List<PartCadModel> collection)
        {
            var cloned = collection.FirstOrDefault(n => n.Id == part.Id);
            if (cloned == null)
            {
                collection.Add((PartCadModel)part.Clone());
            }
            else
            {
                cloned.Quantity += part.Quantity;
            }
        }

        protected void ClonePartToCollection(Part part, List<Part> collection)
        {
            var cloned = collection.FirstOrDefault(n => n.ID_element == part.ID_element);
            if (cloned == null)
            {
                collection.Add(part.Clone());
            }
            else
            {
                cloned.Quantity += part.Quantity;
            }
        }
    }
}
