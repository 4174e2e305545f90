namespace QuaraVel.Application.UserInterface
{
    /// <summary>
    /// Makes view models for the palette's view models (bound in the add-in's Registrations).
    /// </summary>
    public interface IViewModelFactory
    {
    }
}
