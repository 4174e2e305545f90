/*
 * Opens a modal window for a view model by looking up the window type registered for that
 * view-model type. Register must be called for a type before ShowDialog is used with it.
 * ShowDialog creates the mapped window, wires its closing to the view model's CloseRequested
 * event, sets the view model as data context and shows it over the owner window given at
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace QuaraVel.Application.UserInterface
{
    public class DialogService : IDialogService
    {
        private readonly Window owner;

        public DialogService(Window owner)
        {
            this.owner = owner;
            Mappings = new Dictionary<Type, Type>();
        }

        public IDictionary<Type, Type> Mappings { get; private set; }

        public void Register<TViewModel, TView>()
            where TViewModel : IDialogRequestClose
            where TView : IDialog
        {
            // Registering the same view-model type twice throws, so each view-model type maps to
            // exactly one window type.
            if (Mappings.ContainsKey(typeof(TViewModel)))
            {
                throw new ArgumentException(
                    string.Format("Type {0} is already mapped to type {1}", typeof(TViewModel), typeof(TView)));
            }
            Mappings.Add(typeof(TViewModel), typeof(TView));
        }

        public bool? ShowDialog<TViewModel>(TViewModel viewModel) where TViewModel : IDialogRequestClose
        {
            // The lookup uses the static type argument TViewModel, not the runtime type of the
            // instance, and throws if that type was never registered.
            var viewType = Mappings[typeof(TViewModel)];
            var dialog = (IDialog)Activator.CreateInstance(viewType);
            EventHandler<DialogCloseRequestedEventArgs> handler = null;
            handler = (sender, e) =>
            {
                // The handler removes itself first, so a later close request from the same view
                // model no longer reaches this finished dialog.
                viewModel.CloseRequested -= handler;
                // Setting a result on a modal window closes it and makes ShowDialog return that
                // value; a null result closes the window directly.
                if (e.DialogResult.HasValue)
                {
                    dialog.DialogResult = e.DialogResult;
                }
                else
                {
                    dialog.Close();
                }
            };
            viewModel.CloseRequested += handler;

            dialog.DataContext = viewModel;
            dialog.Owner = owner;
            return dialog.ShowDialog();
        }
    }
}
