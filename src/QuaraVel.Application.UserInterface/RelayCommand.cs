using System;
using System.Windows.Input;

namespace QuaraVel.Application.UserInterface
{
    /// <summary>
    /// Command that runs a delegate; plain .NET (ICommand lives in System.ObjectModel), so view
    /// models using it load no WPF type.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Predicate<object> canExecute;

        public RelayCommand(Action<object> execute, Predicate<object> canExecute = null)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        // CanExecute depends on nothing that changes, so the event is never raised.
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => canExecute == null || canExecute(parameter);

        public void Execute(object parameter) => execute(parameter);
    }
}
