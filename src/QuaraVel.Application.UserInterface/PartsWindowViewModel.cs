using QuaraVel.Core.Entities;

namespace QuaraVel.Application.UserInterface
{
    /// <summary>
    /// View model of PartsWindow: only the catalogue folder its tree selects.
    /// </summary>
    public class PartsWindowViewModel
    {
        public Item SelectedFolder { get; set; }
    }
}
