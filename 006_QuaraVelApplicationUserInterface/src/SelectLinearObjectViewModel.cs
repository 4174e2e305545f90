namespace QuaraVel.Application.UserInterface
{
    using Core.Entities;
    using Infrastructure.Repositories;
    using Resources;
    using System.Collections.ObjectModel;

    public class SelectLinearObjectViewModel : Item
    {
        private readonly DAL dal;
        private readonly ConductorRepository conductorRepository;
        private readonly TrenchRepository trenchRepository;
        private readonly ICadFacade cadFacade;

        /// <summary>
        /// Catalogue group whose items form the cables/wires folder; also used as that folder's Id.
        /// </summary>
        private const int CONDUCTORS_GROUP_ID = 47;
        public SelectLinearObjectViewModel(
            DAL dal, 
            ConductorRepository conductorRepository, 
            TrenchRepository trenchRepository,
            ICadFacade cadFacade)
        {
            this.dal = dal;
            this.conductorRepository = conductorRepository;
            this.trenchRepository = trenchRepository;
            this.cadFacade = cadFacade;
            Name = "VM";
            // The tree is built eagerly here, so the DAL and repositories must be ready when the
            // view model is constructed.
            Items = GetItems();
        }

        private RelayCommand insertConductor;
        public RelayCommand InsertConductor
        {
            get
            {
                return insertConductor ?? (insertConductor = new RelayCommand(obj =>
                {
                    // The command parameter is passed through ToString() as the conductor key, so
                    // a null parameter throws before the repository is reached.
                    var conductor = conductorRepository.GetConductor(obj.ToString());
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
                    var trench = trenchRepository.GetTrench(obj.ToString());
                    cadFacade.InsertLinearObjectToDrawing(trench);

                }));
            }
        }

        public void UpdateItems()
        {
            // Replaces the whole collection rather than editing it, so the view only refreshes if
            // Item raises a change for Items.
            Items = GetItems();
        }

        private ObservableCollection<Item> GetItems()
        {
            return new ObservableCollection<Item>
            {
                new Folder
                {
                    Id = CONDUCTORS_GROUP_ID,
                    Name = Res_Strings.cablesWires,
                    Items = dal.GetItems(CONDUCTORS_GROUP_ID),
                    IsExpanded = true
                },

                new FolderTrenches
                {
                    Id = 0,
                    Name = Res_Strings.trenches,
                    Items = trenchRepository.GetTrenches(),
                    IsExpanded = true
                }
            };
        }
    }
}
