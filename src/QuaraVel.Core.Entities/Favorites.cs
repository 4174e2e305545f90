/*
 * Declares a favorites entity that adds no members of its own beyond Item.
 */
namespace QuaraVel.Core.Entities
{
    public class Favorites : Item
    {
        public Favorites() 
        { 

        }
    }
}
