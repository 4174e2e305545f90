using QuaraVel.Application.UserInterface;

namespace QuaraVel.Application.Plugin
{
    partial class Registrations
    {
        private IDialogService CreateDialogService(Ninject.Activation.IContext context)
        {
            // No owner window is given to the dialog service. A dialog can be shown only for a
            // view model registered here; each view model maps to exactly one window type.
            var dialogService = new DialogService(null);
            dialogService.Register<MatchPropsVM, MatchPropsWindow>();
            dialogService.Register<MatchPropsPolyVM, MatchPropsPolyWindow>();
            dialogService.Register<MatchPropsLinearObjectVM, MatchPropsLinearObjectWindow>();
            dialogService.Register<CrossingViewModel, SLCore.Views.CrossingWindow>();
            dialogService.Register<UserPartsViewModel, UserPartsWindow>();
            return dialogService;
        }
    }
}
