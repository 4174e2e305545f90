/*
 * View model for a conductor-picking dialog: it loads a list from the factory, and its select
 * command asks the view to close with a true result only once a conductor is selected.
 */
using System;

namespace QuaraVel.Application.UserInterface
{
    using Core.Entities;
    using Infrastructure.DataAccess;
    using System.Windows;

    public class ConductorsWindowVeiwModel : BaseNotifyPropertyChanged, IDialogRequestClose
    {
        private RelayCommand selectConductor;

        public event EventHandler<DialogCloseRequestedEventArgs> CloseRequested;
        public ConductorWindowViewModel SelectedConductor { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<ConductorWindowViewModel> Wires { get; }

        public ConductorsWindowVeiwModel(bool isBranch, ConductorFactory conductorFactory)
        {
            // Filled once here; the property has no setter, so this collection instance stays
            // fixed.
            Wires = conductorFactory.GetConductorsForDialog(isBranch);
        }
        public RelayCommand SelectConductor
        {
            get
            {
                // The command is built on first access and cached, so later reads return the same
                // instance.
                return selectConductor ?? (selectConductor = new RelayCommand(obj =>
                {
                    // With no selection, the dialog stays open and shows a warning instead.
                    if (SelectedConductor != null)
                    {
                        CloseRequested?.Invoke(this, new DialogCloseRequestedEventArgs(true));
                    }
                    else
                    {
                        MessageBox.Show("Проводник не выбран");
                    }
                }, null));
            }
        }
    }
}
