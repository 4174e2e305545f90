/*
 * Backs an editor for the user database's parts. The constructor loads the catalogue once and maps
 * each user-database row to a UserPart. A part is flagged as overriding when its id also exists in
 * the catalogue. It also fills the unit, heading and supplier lists. The commands add a blank part
 * or a copy of a catalogue part, or remove the selected one. OK checks every part and, if none
 * fails, replaces the stored parts with the list and raises CloseRequested with true.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Entities.Mapping;
using QuaraVel.Infrastructure.DataAccess;
using QuaraVel.Infrastructure.DataAccess.MainDbRepos;
using QuaraVel.Resources;
using MainDbPart = QuaraVel.Core.Entities.Models.MainDB.Part;
using UserDbPart = QuaraVel.Core.Entities.Models.UserDB.Part;
using UserPartRepository = QuaraVel.Infrastructure.DataAccess.UserDbRepos.PartRepository;

namespace QuaraVel.Application.UserInterface
{
    /// <summary>
    /// The user parts editor: the parts of the user DB, new ones blank or taken from the
    /// catalogue, all written back on OK.
    /// </summary>
    public class UserPartsViewModel : BaseNotifyPropertyChanged, IDialogRequestClose
    {
        private readonly PartFactory partFactory;
        private readonly UserPartRepository userPartRepository;
        private readonly IMapper mapper;
        /// <summary>
        /// Filled once in the constructor and never reloaded; CatalogueParts filters this same list
        /// on every read.
        /// </summary>
        private readonly List<MainDbPart> catalogue;
        private UserPart selectedPart;
        private string catalogueSearch;
        private string message;

        public event EventHandler<DialogCloseRequestedEventArgs> CloseRequested;

        public ObservableCollection<UserPart> Parts { get; }
        public List<string> Units { get; }
        public Dictionary<int, string> Headings { get; }
        public List<string> Suppliers { get; }

        public UserPart SelectedPart
        {
            get => selectedPart;
            set { selectedPart = value; OnPropertyChanged("SelectedPart"); }
        }

        /// <summary>
        /// Filters the catalogue by id, name or code (any case).
        /// </summary>
        public string CatalogueSearch
        {
            get => catalogueSearch;
            // Also raising CatalogueParts makes a bound list re-read the filter after each
            // keystroke.
            set { catalogueSearch = value; OnPropertyChanged("CatalogueSearch", "CatalogueParts"); }
        }

        /// <summary>
        /// A part matches when its Id, Name or Code contains the text, ignoring case. A null field
        /// gives null from s?.IndexOf, and null &gt;= 0 is false, so it is skipped. For example,
        /// "ab" matches Code "XAB-1". A null or empty search returns the whole catalogue.
        /// </summary>
        public IEnumerable<MainDbPart> CatalogueParts => string.IsNullOrEmpty(CatalogueSearch) ? catalogue :
            catalogue.Where(p => new[] { p.Id, p.Name, p.Code }.Any(s => s?.IndexOf(CatalogueSearch, StringComparison.OrdinalIgnoreCase) >= 0));

        /// <summary>
        /// Why the last action did nothing; empty when it worked.
        /// </summary>
        public string Message
        {
            get => message;
            private set { message = value; OnPropertyChanged("Message"); }
        }

        public UserPartsViewModel(IPreferencesRepository preferencesRepository, UnitRepository unitRepository,
            HeadingRepository headingRepository, PartFactory partFactory, PartRepository mainPartRepository,
            UserPartRepository userPartRepository, SupplierRepository supplierRepository, IMapper mapper)
        {
            this.partFactory = partFactory;
            this.userPartRepository = userPartRepository;
            this.mapper = mapper;
            catalogue = mainPartRepository.GetAll();
            // A hash set keeps each user part's id lookup below constant-time, whatever the
            // catalogue's size.
            var catalogueIds = new HashSet<string>(catalogue.Select(p => p.Id));
            Parts = new ObservableCollection<UserPart>(userPartRepository.GetAll().Select(p => mapper.Map<UserPart>(p)));
            // OverridesDBPart is computed here from the ids as loaded; editing a part's Id later
            // does not recompute it.
            foreach (var part in Parts) part.OverridesDBPart = catalogueIds.Contains(part.Id);
            Units = unitRepository.GetUnits().Values.ToList();
            Headings = headingRepository.GetHeadings();
            Suppliers = supplierRepository.GetSuppliers();
        }

        private RelayCommand addCommand;
        public RelayCommand AddCommand => addCommand ?? (addCommand = new RelayCommand(obj => Add(new UserPart())));

        /// <summary>
        /// Adds the catalogue part given (a MainDB.Part) as a user part that overrides it.
        /// </summary>
        private RelayCommand addFromCatalogueCommand;
        public RelayCommand AddFromCatalogueCommand => addFromCatalogueCommand ?? (addFromCatalogueCommand = new RelayCommand(obj =>
        {
            var catalogPart = (MainDbPart)obj;
            // Compared with every part in the list, including ones added but not yet saved, so the
            // same catalogue part cannot be added twice.
            if (Parts.Any(p => p.Id == catalogPart.Id))
            {
                Message = Res_Strings.mess_PartDduplicating;
                return;
            }
            var part = partFactory.GetPartFromMainDB(catalogPart.Id, 0, catalogPart.UseInLop, string.Empty);
            // The factory's part is mapped to a user-database row and then to a UserPart, so the
            // copy carries only fields a user row can hold.
            var userPart = mapper.Map<UserPart>(mapper.Map<UserDbPart>(part));
            userPart.OverridesDBPart = true;
            Add(userPart);
        }, obj => obj is MainDbPart));

        private RelayCommand removeCommand;
        /// <summary>
        /// With nothing selected, Remove finds no null entry and the list stays as it is.
        /// </summary>
        public RelayCommand RemoveCommand => removeCommand ?? (removeCommand = new RelayCommand(obj => Parts.Remove(SelectedPart)));

        /// <summary>
        /// Writes the list over the user DB's parts, unless a part is invalid or an id repeats.
        /// </summary>
        private RelayCommand okCommand;
        public RelayCommand OkCommand => okCommand ?? (okCommand = new RelayCommand(obj =>
        {
            // Gathers, for each part in order, the indexer's messages for ID_element, Unit and
            // Weight joined together, and takes the first non-empty one. Only when every part
            // passes does it look for repeated ids. For example, two otherwise valid parts both
            // with Id "P1" yield valueMustBeUnique. When all pass, Message becomes empty.
            Message = Parts.Select(p => p["ID_element"] + p["Unit"] + p["Weight"]).FirstOrDefault(e => e.Length > 0)
                ?? (Parts.GroupBy(p => p.Id).Any(g => g.Count() > 1) ? Res_Strings.valueMustBeUnique : string.Empty);
            // Message is never null here, because both branches above end in a string.
            if (Message.Length > 0) return;
            // The whole list is written over the stored parts; the dialog closes only after this
            // call returns.
            userPartRepository.ReplaceAll(Parts.Select(p => mapper.Map<UserDbPart>(p)).ToList());
            CloseRequested?.Invoke(this, new DialogCloseRequestedEventArgs(true));
        }));

        /// <summary>
        /// Selects the new part and clears any earlier refusal, so Message reflects the latest
        /// action.
        /// </summary>
        private void Add(UserPart part)
        {
            Parts.Add(part);
            SelectedPart = part;
            Message = string.Empty;
        }
    }
}
