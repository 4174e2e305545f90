/*
 * Supplies the parts window view model on request.
 */
namespace QuaraVel.Application.UserInterface
{
    public interface IViewModelLocator
    {
        PartsWindowViewModel GetPartsWindowVM();
    }
}
