/*
 * Enumerates three terrain classes by wind, with values zero to two.
 */
namespace QuaraVel.Core.Entities.Mech
{
    public enum TypeOfTerrainByWind
    {
        A, B, C
    }
}
