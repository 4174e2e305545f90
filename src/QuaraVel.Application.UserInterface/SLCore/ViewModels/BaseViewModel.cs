using System;
using QuaraVel.Application.UserInterface;
using QuaraVel.Core.Entities;

namespace SLCore.ViewModels
{
    /// <summary>
    /// Base of dialog view models: setting DialogResult asks the dialog shown for it to close.
    /// </summary>
    public class BaseViewModel : BaseNotifyPropertyChanged, IDialogRequestClose
    {
        private bool? dialogResult;

        public event EventHandler<DialogCloseRequestedEventArgs> CloseRequested;

        public bool? DialogResult
        {
            get => dialogResult;
            set
            {
                dialogResult = value;
                OnPropertyChanged("DialogResult");
                CloseRequested?.Invoke(this, new DialogCloseRequestedEventArgs(value));
            }
        }
    }
}
