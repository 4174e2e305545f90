/*
 * Contract for fetching object types by id or all together, listing pole and type ids, and reading
 * one MainDB object type.
 */
using System.Collections.Generic;

namespace QuaraVel.Core.Entities
{
    public interface IObjectTypeRepository
    {
        TypeOfObject Get(string id);
        IEnumerable<TypeOfObject> GetAll();

        List<string> GetAllPoles();
        bool IsPole(string id);
        List<string> GetAllTypes();

        QuaraVel.Core.Entities.Models.MainDB.ObjectType GetObjectTypeFromMainDB(string idType);
    }
}
