/*
 * Backs a dialog for sending a structure. The constructor fills the lists of standard projects,
 * CAD block names and object types from the injected sources and picks initial selections. The OK
 * command then asks the view to close with a positive result through CloseRequested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Utilities;
using QuaraVel.Infrastructure.DataAccess.MainDbRepos;


namespace QuaraVel.Application.UserInterface
{
	public class SendStructureViewModel : BaseNotifyPropertyChanged, IDialogRequestClose
    {
        public event EventHandler<DialogCloseRequestedEventArgs> CloseRequested;

        public Dictionary<int, string> StandardProjects { get; set; }

        public KeyValuePair<int, string> SelectedStandardProject { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public List<string> Symbols { get; set; }

        public string SelectedSymbol { get; set; }

        public List<string> Types { get; set; }

        public string SelectedType { get; set; }

        public SendStructureViewModel(string name, string symbolName, string objectTypeID
            , StandardProjectsRepository standardProjectsRepository
            , ICadFacade cadFacade, IObjectTypeRepository typesOfObjectsRepository)
        {
            Name = name;
            // Keys are project ids, so a repeated id makes ToDictionary throw. Each label joins
            // number and name, e.g. number 7 and name Main gives "7 - Main".
            StandardProjects = standardProjectsRepository.GetAll().ToDictionary(p => p.Id, p => p.Number + " - " + p.Name);
            Symbols = cadFacade.GetBlockNames();
            Types = typesOfObjectsRepository.GetAllTypes();

            // Last here and First below throw on an empty collection, so each source must return
            // at least one entry.
            SelectedStandardProject = StandardProjects.Last();
            if (Symbols.Contains(symbolName))
                SelectedSymbol = Symbols.Find(n => n == symbolName);
            else
                SelectedSymbol = Symbols.First();

            if (Types.Contains(objectTypeID))
                SelectedType = Types.Find(n => n == objectTypeID);
            else
                SelectedType = Types.First();
        }

        private RelayCommand okCommand;

        public RelayCommand OkCommand
        {
            get
			{
				// The command is created once on first access and then reused. CloseRequested is
				// raised with true only when a handler is attached.
				return okCommand
					?? (okCommand = new RelayCommand(delegate (object obj)
                {
                    if (CloseRequested != null)
                        CloseRequested(this, new DialogCloseRequestedEventArgs(true));
                }, null));
            }
        }
    }
}
