using QuaraVel.Core.Entities;

namespace QuaraVel.Application.UserInterface
{
    /// <summary>
    /// The palette's assemblies tab (issue 9 fills it): for now only what SelectStructureControl
    /// names.
    /// </summary>
    public class SelectStructureViewModel : Item
    {
        public RelayCommand InsertStructure { get; protected set; }
        public RelayCommand DeleteUserStructure { get; protected set; }
    }
}
