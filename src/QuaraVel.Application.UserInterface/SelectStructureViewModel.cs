using System.Diagnostics;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Entities.Mapping;
using QuaraVel.Infrastructure.DataAccess;
using UserDbRepos = QuaraVel.Infrastructure.DataAccess.UserDbRepos;

namespace QuaraVel.Application.UserInterface
{
    /// <summary>
    /// The palette's assemblies tab: the tree of catalogue and user structures. The structure
    /// picked in it is inserted with a block jig when the pointer leaves the palette for the
    /// drawing (SelectStructureControl).
    /// </summary>
    public class SelectStructureViewModel : Item, ISelectStructureVM
    {
        private readonly TreeViewFactory treeViewFactory;
        private readonly StructureFactory structureFactory;
        private readonly UserDbRepos.StructureRepository userDbStructureRepository;
        private readonly ICadFacade cadFacade;
        private readonly IMapper mapper;

        public SelectStructureViewModel(TreeViewFactory treeViewFactory, StructureFactory structureFactory,
            UserDbRepos.StructureRepository userDbStructureRepository, ICadFacade cadFacade, IPreferencesRepository preferencesRepository, IMapper mapper)
        {
            this.treeViewFactory = treeViewFactory;
            this.structureFactory = structureFactory;
            this.userDbStructureRepository = userDbStructureRepository;
            this.cadFacade = cadFacade;
            this.mapper = mapper;
            InsertStructure = new RelayCommand(_ => Insert());
            DeleteUserStructure = new RelayCommand(name => { userDbStructureRepository.Delete((string)name); UpdateItems(); });
            NavigateCommand = new RelayCommand(link => Process.Start(new ProcessStartInfo(((FileLink)link).URI) { UseShellExecute = true }));
            UpdateItems();
        }

        public string StructureName { get; set; }
        public bool IsUserStructure { get; set; }
        // The palette has no search box.
        public bool SearchIsOn => false;
        public RelayCommand NavigateCommand { get; }
        /// <summary>Inserts the structure picked (StructureName) once: the name is cleared.</summary>
        public RelayCommand InsertStructure { get; }
        /// <summary>Takes the name of a user structure.</summary>
        public RelayCommand DeleteUserStructure { get; }

        public void UpdateItems()
        {
            Items = treeViewFactory.CreateMainAndUserFolders(false);
        }

        private void Insert()
        {
            var name = StructureName;
            if (string.IsNullOrEmpty(name)) return;
            StructureName = string.Empty;
            cadFacade.InsertStructure(IsUserStructure
                ? mapper.Map<StructureCadModel>(userDbStructureRepository.Get(name))
                : structureFactory.GetStructureCadModel(name));
        }
    }
}
