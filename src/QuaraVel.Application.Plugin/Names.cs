/*
 * Holds shared string constants: four SL_ names, a default block name, and the error message for a
 * missing active document.
 */
namespace QuaraVel.Application.Plugin;

internal static class Names
{
    public const string SL_NUM = "SL_NUM";
    public const string SL_NAME = "SL_NAME";
    public const string SL_ROTATION = "SL_ROTATION";
    public const string SL_UNDERLINE = "SL_UNDERLINE";
    public const string DEFAULT_BLOCK = "defaultBlock";
    public const string MdiActiveDocExceptionMessage = "MdiActiveDocument is NULL";
}
