/*
 * Lists nine modes for selecting or replacing parts, works, conductors and fittings, or for
 * viewing read-only.
 */
namespace QuaraVel.Infrastructure.DataAccess
{
    public enum PartSelectionMode
    {
        SelectPart,
        ReplacePart,
        SelectConductor,
        SelectWork,
        ReplaceWork,
        ReadOnly,
        GroupEditorAddCommand,
        GroupEditorReplaceCommand,
        SelectFitting,
    }
}
