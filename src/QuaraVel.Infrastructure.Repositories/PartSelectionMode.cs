/*
 * Lists the modes in which part selection can run, including read-only and group-editor commands.
 */
namespace QuaraVel.Infrastructure.Repositories {
    public enum PartSelectionMode {
        SelectPart,
        SelectConductor,
        SelectWork,
        ReadOnly,
        GroupEditorAddCommand,
        GroupEditorReplaceCommand,
        SelectFitting,
    }
}
