/*
 * Turns a CAD-side linear object model into a LinearObj by copying its plain fields, resolving its
 * object type and converting each of its part entries through PartFactory. An unknown type
 * produces a command-line notice but not an error.
 */
using QuaraVel.Core.Entities;

namespace QuaraVel.Infrastructure.Repositories
{
    public class LinearObjFactory
    {
        private readonly PartFactory partFactory;
        private readonly IObjectTypeRepository objectTypeRepository;
        private readonly ICommandLine cadCommandLine;

        public LinearObjFactory(PartFactory partFactory, IObjectTypeRepository objectTypeRepository, ICommandLine cadCommandLine)
        {
            this.partFactory = partFactory;
            this.objectTypeRepository = objectTypeRepository;
            this.cadCommandLine = cadCommandLine;
        }

        public LinearObj GetLinearObj(LinearObjCadModel linearObjCadModel)
        {
            if (linearObjCadModel == null)
                throw new System.ArgumentNullException(nameof(linearObjCadModel));

            var linObj = new LinearObj
            {
                Handle = linearObjCadModel.Handle,
                Name = linearObjCadModel.Name,
                Number = linearObjCadModel.Number,
                Length_dwg = linearObjCadModel.Length_dwg,
                Length_redef = linearObjCadModel.Length_redef,
                UseRedefLength = linearObjCadModel.UseRedefLength,
                HeadingUserValue = linearObjCadModel.HeadingUserValue
            };

            var objtype = this.objectTypeRepository.Get(linearObjCadModel.ObjectType);

            if (objtype.IsUnknownObjectType)
            {
                this.cadCommandLine.WriteMessage(
                    $"Объекту '{linObj.Name}' присвоен неизвестный тип. Заменено на '{objtype.ID} - {objtype.LocalizedName}'");
            }

            // The type is fetched a second time using the ID of the type just resolved. An unknown
            // ID is therefore stored as the record for that resolved ID.
            linObj.ObjectType = this.objectTypeRepository.Get(objtype.ID);

            // Parts and Parts_1m each go through PartFactory in order. Part IDs found in neither
            // database become parts flagged IDnotFound.
            foreach (var part in linearObjCadModel.Parts)
            {
                var p = this.partFactory.GetPart(part);
                linObj.Parts.Add(p);
            }

            foreach (var part in linearObjCadModel.Parts_1m)
            {
                var p = this.partFactory.GetPart(part);
                linObj.Parts_1m.Add(p);
            }

            return linObj;
        }
    }
}
