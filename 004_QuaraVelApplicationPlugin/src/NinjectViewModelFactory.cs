using QuaraVel.Application.UserInterface;

namespace QuaraVel.Application.Plugin
{
    /// <summary>
    /// The view-model factory the kernel hands to the palette's view models.
    /// </summary>
    public class NinjectViewModelFactory : IViewModelFactory
    {
    }
}
