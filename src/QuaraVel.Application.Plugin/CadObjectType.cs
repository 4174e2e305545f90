/*
 * Names CAD object kinds: Block, Polyline, Mline, plus Unknown as a fallback value.
 */
namespace QuaraVel.Application.Plugin;

public enum CadObjectType
{
    Block,
    Polyline,
    Mline,
    Unknown
}
