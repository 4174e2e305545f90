/*
 * Lets an object expose its object type and return its own list of parts.
 */
using System.Collections.ObjectModel;

namespace QuaraVel.Core.Entities
{
    public interface ISpecificable
    {
        TypeOfObject ObjectType { get; set; }

        ObservableCollection<Part> GetBillOfMaterials();
    }
}
