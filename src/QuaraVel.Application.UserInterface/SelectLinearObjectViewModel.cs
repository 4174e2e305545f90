/*
 * Builds the tree shown on a palette of linear objects and inserts the chosen object into the
 * drawing. The tree has two root folders. The conductors folder is built recursively from the
 * categories under one fixed category and from their parts, and the trenches folder comes from the
 * trench factory. The insert commands take the string form of the command parameter, get the
 * matching object from a factory and pass it to the CAD facade. UpdateItems rebuilds the whole
 * tree from the repositories.
 */
namespace QuaraVel.Application.UserInterface
{
    using Core.Entities;
    using Infrastructure.DataAccess;
    using Infrastructure.DataAccess.MainDbRepos;
    using Resources;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    public class SelectLinearObjectViewModel : Item
    {
        private readonly CategoryRepository categoryRepository;
        private readonly PartRepository partRepository;
        private readonly ConductorRepository conductorRepository;
        private readonly ConductorFactory conductorFactory;
        private readonly TrenchFactory trenchFactory;
        private readonly ICadFacade cadFacade;
        private readonly ICommandLine cadCommandLine;

        /// <summary>
        /// Root category of the conductors folder; it is also used as that folder's Id.
        /// </summary>
        private const int CONDUCTORS_GROUP_ID = 47;
        public SelectLinearObjectViewModel(
            CategoryRepository categoryRepository,
            PartRepository partRepository,
            ConductorRepository conductorRepository,
            ConductorFactory conductorFactory,
            TrenchFactory trenchFactory,
            ICadFacade cadFacade,
            ICommandLine cadCommandLine)
        {
            this.categoryRepository = categoryRepository;
            this.partRepository = partRepository;
            this.conductorRepository = conductorRepository;
            this.conductorFactory = conductorFactory;
            this.trenchFactory = trenchFactory;
            this.cadFacade = cadFacade;
            this.cadCommandLine = cadCommandLine;
            Name = "VM";
            // The tree is built eagerly here, so the repositories must be ready when the view
            // model is constructed.
            Items = GetItems();
        }

        private RelayCommand insertConductor;
        public RelayCommand InsertConductor
        {
            get
            {
                return insertConductor ?? (insertConductor = new RelayCommand(obj =>
                {
                    // The command parameter must be non-null because ToString is called on it; its
                    // string form is what GetConductor receives.
                    var conductor = conductorFactory.GetConductor(obj.ToString());
                    cadFacade.InsertLinearObjectToDrawing(conductor);

                }));
            }
        }

        private RelayCommand insertTrench;
        public RelayCommand InsertTrench
        {
            get
            {
                return insertTrench ?? (insertTrench = new RelayCommand(obj =>
                {
                    // Same pattern as InsertConductor, using the trench factory.
                    var trench = trenchFactory.GetTrench(obj.ToString());
                    cadFacade.InsertLinearObjectToDrawing(trench);

                }));
            }
        }

        /// <summary>
        /// Replaces Items with a freshly built tree instead of editing the old one, so every query
        /// and every skipped-part message runs again.
        /// </summary>
        public void UpdateItems()
        {
            Items = GetItems();
        }

        private ObservableCollection<Item> GetItems()
        {
            return new ObservableCollection<Item>
            {
                new Folder
                {
                    // All parts and the part ids of all conductors are fetched once here and
                    // passed down the recursion. Each level then filters them in memory, and only
                    // subcategories are queried per level.
                    Id = CONDUCTORS_GROUP_ID,
                    Name = Res_Strings.cablesWires,
                    Items = GetConductors(CONDUCTORS_GROUP_ID, partRepository.GetAll(), conductorRepository.GetAllUnfiltered().Select(c => c.PartId).ToList()),
                    IsExpanded = true
                },

                new FolderTrenches
                {
                    Id = 0,
                    Name = Res_Strings.trenches,
                    Items = trenchFactory.GetTrenches(),
                    IsExpanded = true
                }
            };
        }

        /// <summary>
        /// The visible subcategories of a category as folders, then its parts that are conductors,
        /// both in natural order.
        /// </summary>
        private ObservableCollection<Item> GetConductors(int categoryId, List<Core.Entities.Models.MainDB.Part> parts, List<string> conductors)
        {
            var collection = new ObservableCollection<Item>();
            // Depth first: each subfolder is filled completely before the next subcategory is
            // read, and subfolders come before the category's own parts.
            foreach (var category in categoryRepository.GetSubcategories(categoryId).OrderBy(c => c.Name, new NaturalComparator()))
            {
                collection.Add(new Folder { Id = category.Id, Name = category.Name, Items = GetConductors(category.Id, parts, conductors) });
            }
            // A part counts as a conductor when its Id equals some conductor's PartId. The list
            // lookup scans the whole list for each part.
            foreach (var id in parts.Where(p => p.CategoryId == categoryId).Select(p => p.Id).OrderBy(id => id, new NaturalComparator()))
            {
                // A part goes on the palette only if it has a conductor.
                if (!conductors.Contains(id))
                {
                    // Each skipped part is reported on the CAD command line every time the tree is
                    // built, including on each UpdateItems call.
                    cadCommandLine.WriteMessage($"Изделие '{id}' не добавлено на палитру с проводами и кабелями");
                    continue;
                }
                // The leaf is named by the part id and carries no other data.
                collection.Add(new ConductorLeaf { Name = id });
            }
            return collection;
        }
    }
}
