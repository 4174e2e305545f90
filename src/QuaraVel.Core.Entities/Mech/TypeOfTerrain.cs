/*
 * Two terrain kinds; A and B share the values of Populated and Unpopulated.
 */
namespace QuaraVel.Core.Entities.Mech
{
    public enum TypeOfTerrain
    {
        Populated,
        Unpopulated,
        A = Populated,
        B = Unpopulated
    }
}
