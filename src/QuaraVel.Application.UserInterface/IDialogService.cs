/*
 * Pairs view model types with dialog view types, then shows a modal dialog for a given view model.
 */
namespace QuaraVel.Application.UserInterface
{
    public interface IDialogService
    {
        void Register<TViewModel, TView>()
            where TViewModel : IDialogRequestClose
            where TView : IDialog;

        bool? ShowDialog<TViewModel>(TViewModel viewModel) where TViewModel : IDialogRequestClose;
    }
}
