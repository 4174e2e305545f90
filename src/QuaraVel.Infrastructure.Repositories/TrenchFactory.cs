/*
 * Translates trenches between their database rows and CAD models, and supplies lists of trench
 * types and trenches. The string overload of GetTrench reads a trench row, its type row for width
 * and depth, and its part rows into a TrenchCadModel. The model overload builds a Trench entity,
 * resolving the object type through objectTypeRepository and every part through PartFactory. A
 * trench counts as standard when its name is the Id of a row in trenchesTypesRepository, and the
 * width and depth helpers expect that check to have passed. Each helper queries the type
 * repository again, so no lookup is kept between calls.
 */
using QuaraVel.Core.Entities;
using QuaraVel.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace QuaraVel.Infrastructure.Repositories
{
    public class TrenchFactory
    {
        private readonly MainDbRepos.TrenchesRepository trenchesRepository;
        private readonly MainDbRepos.TrenchesPartsRepository trenchesPartsRepository;
        private readonly MainDbRepos.TrenchesTypesRepository trenchesTypesRepository;
        private readonly PartFactory partFactory;
        private readonly IObjectTypeRepository objectTypeRepository;
        private readonly ICommandLine cadCommandLine;

        public TrenchFactory(MainDbRepos.TrenchesRepository trenchesRepository, MainDbRepos.TrenchesPartsRepository trenchesPartsRepository, MainDbRepos.TrenchesTypesRepository trenchesTypesRepository, PartFactory partFactory, IObjectTypeRepository objectTypeRepository, ICommandLine cadCommandLine)
        {
            this.trenchesRepository = trenchesRepository;
            this.trenchesPartsRepository = trenchesPartsRepository;
            this.trenchesTypesRepository = trenchesTypesRepository;
            this.partFactory = partFactory;
            this.objectTypeRepository = objectTypeRepository;
            this.cadCommandLine = cadCommandLine;
        }

        /// <summary>
        /// Builds the CAD model from stored rows. A null, empty or whitespace id throws
        /// ArgumentNullException, and an id with no row throws KeyNotFoundException. Every stored
        /// part goes into Parts_1m and is switched on, with a null comment turned into an empty
        /// string.
        /// </summary>
        public TrenchCadModel GetTrench(string id)
        {
            if (string.IsNullOrWhiteSpace(id))
            {
                throw new ArgumentNullException(nameof(id));
            }

            var trench = trenchesRepository.Get(id);

            if (trench is null)
            {
                throw new KeyNotFoundException(Res_Strings.err_UnknownDwgobject);
            }

            var model = new TrenchCadModel
            {
                TiltAngle = trench.TiltAngle,
                IsStandard = true
            };

            var typeId = trench.TypeId;
            var trenchType = trenchesTypesRepository.Get(typeId);
            // The model is named after its type Id, so passing this model back to the other
            // GetTrench overload makes ItIsStandardTrench match and reloads width and depth from
            // the same type row.
            model.Name = typeId;
            model.Width = trenchType.Width;
            model.Depth = trenchType.Depth;

            var lst = trenchesPartsRepository.Get(trench.Id);
            foreach (var item in lst)
            {
                var part = new PartCadModel()
                {
                    Id = item.PartId,
                    Quantity = item.Quantity,
                    IsOn = true,
                    Comment = item.Comment ?? string.Empty
                };

                model.Parts_1m.Add(part);
            }

            return model;
        }

        /// <summary>
        /// Builds the entity from a CAD model; a null model throws ArgumentNullException. The
        /// model's Underlayer is turned into a part through partFactory and handed to the Trench
        /// constructor.
        /// </summary>
        public Trench GetTrench(TrenchCadModel trenchCadModel)
        {
            if (trenchCadModel is null)
            {
                throw new ArgumentNullException(nameof(trenchCadModel));
            }

            var trench = new Trench(partFactory.GetPart(trenchCadModel.Underlayer, 0, true, string.Empty))
            {
                Handle = trenchCadModel.Handle,
                Name = trenchCadModel.Name,
                Number = trenchCadModel.Number,
                HeadingUserValue = trenchCadModel.HeadingUserValue,
                Length_dwg = trenchCadModel.Length_dwg,
                Length_redef = trenchCadModel.Length_redef,
                UseRedefLength = trenchCadModel.UseRedefLength,
                TiltAngle = trenchCadModel.TiltAngle
            };

            // An unknown object type is reported on the CAD command line together with the type
            // that replaces it. The entity then receives the type fetched again by that ID, not
            // the first result.
            var type = objectTypeRepository.Get(trenchCadModel.ObjectType);
            if (type.IsUnknownObjectType)
            {
                cadCommandLine.WriteMessage($"Объекту '{trench.Name}' присвоен неизвестный тип. Заменено на '{type.ID} - {type.LocalizedName}'");
            }
            trench.ObjectType = objectTypeRepository.Get(type.ID);

            // A standard trench ignores the model's width, depth and underlayer thickness, and
            // takes its dimensions from its type row and the default sand layer. Any other trench
            // keeps the values from the model.
            if (ItIsStandardTrench(trench.Name))
            {
                trench.IsStandard = true;
                trench.Width = GetWidthOfTrench(trench.Name);
                trench.Depth = GetDepthOfTrench(trench.Name);
                trench.SetSandLayerToDefaultValue();
            }
            else
            {
                trench.IsStandard = false;
                trench.Width = trenchCadModel.Width;
                trench.Depth = trenchCadModel.Depth;
                trench.SandLlayer = trenchCadModel.UnderllayerThickness;
            }

            // Parts and Parts_1m are converted separately and keep their order, so each list on
            // the entity mirrors the same list on the model.
            foreach (var item in trenchCadModel.Parts)
            {
                var part = partFactory.GetPart(item);
                trench.Parts.Add(part);
            }

            foreach (var item in trenchCadModel.Parts_1m)
            {
                var part = partFactory.GetPart(item);
                trench.Parts_1m.Add(part);
            }

            return trench;
        }

        /// <summary>
        /// Looks the name up as a trench type Id and returns true only when such a row exists.
        /// </summary>
        public bool ItIsStandardTrench(string trenchName)
        {
            var TT = trenchesTypesRepository.Get(trenchName);
            return TT is not null;
        }

        /// <summary>
        /// The width is read without a null check, so the name must be one for which
        /// ItIsStandardTrench returns true.
        /// </summary>
        public double GetWidthOfTrench(string trenchName)
        {
            var TT = trenchesTypesRepository.Get(trenchName);
            return TT.Width;
        }

        /// <summary>
        /// Has the same precondition as GetWidthOfTrench: the name must match an existing type Id.
        /// </summary>
        public double GetDepthOfTrench(string trenchName)
        {
            var TT = trenchesTypesRepository.Get(trenchName);
            return TT.Depth;
        }

        /// <summary>
        /// Returns every trench type Id, ordered with NaturalComparator.
        /// </summary>
        public ObservableCollection<string> GetNamesOfStandardTrenches()
        {
            var lst = trenchesTypesRepository.GetAll()
                        .OrderBy(n => n.Id, new NaturalComparator())
                        .Select(n => n.Id);
            return new ObservableCollection<string>(lst);
        }

        /// <summary>
        /// Each stored trench becomes a TrenchLeaf named by its Id, ordered by Id with
        /// NaturalComparator. No other field of the row is copied.
        /// </summary>
        public ObservableCollection<Item> GetTrenches()
        {
            var lst = trenchesRepository.GetAll()
                        .OrderBy(n => n.Id, new NaturalComparator());
            var res = new ObservableCollection<Item>();
            foreach (var item in lst)
            {
                var trenchLeaf = new TrenchLeaf
                {
                    Name = item.Id,
                };

                res.Add(trenchLeaf);
            }
            return res;
        }
    }
}
