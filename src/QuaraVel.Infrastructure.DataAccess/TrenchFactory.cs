/*
 * Builds CAD-side trench models from the main database. A trench row supplies its type id and tilt
 * angle, and the trench type row supplies width and depth. The trench-part rows become
 * formula-driven parts, and the preferences supply the split-digging flag. Other members answer
 * lookups by trench type name, and two methods list type ids or trench ids in NaturalComparator
 * order for binding to UI collections. All reads go through repositories injected in the
 * constructor, and nothing is cached between calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Entities.Models.MainDB;
using QuaraVel.Infrastructure.DataAccess.MainDbRepos;
using QuaraVel.Resources;

namespace QuaraVel.Infrastructure.DataAccess
{
    public class TrenchFactory
    {
        private readonly TrenchesRepository trenchesRepository;

        private readonly TrenchesPartsRepository trenchesPartsRepository;

        private readonly TrenchesTypesRepository trenchesTypesRepository;

        private readonly IPreferencesRepository preferencesRepository;

        public TrenchFactory(
            TrenchesRepository trenchesRepository,
            TrenchesPartsRepository trenchesPartsRepository,
            TrenchesTypesRepository trenchesTypesRepository,
            IPreferencesRepository preferencesRepository)
        {
            this.trenchesRepository = trenchesRepository;
            this.trenchesPartsRepository = trenchesPartsRepository;
            this.trenchesTypesRepository = trenchesTypesRepository;
            this.preferencesRepository = preferencesRepository;
        }

        /// <summary>
        /// Assembles a TrenchCadModel from four repository reads. A null, empty or whitespace id
        /// throws ArgumentNullException before any lookup, and an id with no trench row throws
        /// KeyNotFoundException with a resource message.
        /// </summary>
        public TrenchCadModel GetTrench(string id)
        {
            if (string.IsNullOrWhiteSpace(id))
            {
                throw new ArgumentNullException(nameof(id));
            }

            var trench = trenchesRepository.Get(id);
            if (trench == null)
            {
                throw new KeyNotFoundException(Res_Strings.err_UnknownDwgobject);
            }

            var pref = preferencesRepository.GetPreferences();

            var result = new TrenchCadModel(true, pref.SplitDigging)
            {
                TiltAngle = trench.TiltAngle,
                IsStandard = true
            };

            var typeId = trench.TypeId;
            var trenchesType = trenchesTypesRepository.Get(typeId);

            // Name holds the trench type id, not the trench id.
            result.Name = typeId;
            result.Width = trenchesType.Width;
            result.Depth = trenchesType.Depth;

            var parts = trenchesPartsRepository.Get(trench.Id);

            foreach (var part in parts)
            {
                // en-US keeps a dot as the decimal separator, so a quantity of 2.5 gives the
                // formula "L0*2.5" whatever the machine culture; the part's own Quantity stays 0
                // and the amount lives only in Formula.
                var quantity = part.Quantity.ToString(CultureInfo.GetCultureInfo("en-US"));
                var partCadModel = new PartCadModel
                {
                    Id = part.PartId,
                    Formula = "L0*" + quantity,
                    Quantity = 0,
                    IsOn = true,
                    Comment = part.Comment ?? string.Empty
                };

                result.Parts.Add(partCadModel);
            }

            return result;
        }

        /// <summary>
        /// Returns true only when the types repository returns a row for the given name.
        /// </summary>
        public bool ItIsStandardTrench(string trenchName)
        {
            var trenchesType = trenchesTypesRepository.Get(trenchName);
            return trenchesType != null;
        }

        public double GetWidthOfTrench(string trenchName)
        {
            var trench = trenchesTypesRepository.Get(trenchName);
            return trench.Width;
        }

        public double GetDepthOfTrench(string trenchName)
        {
            var trench = trenchesTypesRepository.Get(trenchName);
            return trench.Depth;
        }

        /// <summary>
        /// Returns only type ids, ordered with NaturalComparator, in a new ObservableCollection on
        /// each call.
        /// </summary>
        public ObservableCollection<string> GetNamesOfStandardTrenches()
        {
            var trenchTypes =
                trenchesTypesRepository.GetAll().OrderBy(n => n.Id, new NaturalComparator()).Select(n => n.Id);

            return new ObservableCollection<string>(trenchTypes);
        }

        public ObservableCollection<Item> GetTrenches()
        {
            var trenches =
                trenchesRepository.GetAll().OrderBy(n => n.Id, new NaturalComparator());

            var items = new ObservableCollection<Item>();

            // Each trench becomes one TrenchLeaf named by its id, in the sorted order.
            foreach (var trench in trenches)
            {
                var leaf = new TrenchLeaf
                {
                    Name = trench.Id
                };

                items.Add(leaf);
            }

            return items;
        }
    }
}
