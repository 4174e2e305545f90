/*
 * Describes a view model holding a structure name, a user-structure flag, search state and a
 * navigation command.
 */
using QuaraVel.Core.Entities;

namespace QuaraVel.Application.UserInterface
{
    interface ISelectStructureVM
    {
        string StructureName { get; set; }
        bool IsUserStructure { get; set; }
        bool SearchIsOn { get; }
        RelayCommand NavigateCommand { get; }
    }
}
