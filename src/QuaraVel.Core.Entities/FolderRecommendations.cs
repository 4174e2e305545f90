namespace QuaraVel.Core.Entities
{
    /// <summary>
    /// Adds no members; all folder tree state and behaviour come from Item, the tree node.
    /// </summary>
    public class FolderRecommendations : Item
    {
        /// <summary>
        /// Explicit parameterless constructor, so instances can be created without arguments.
        /// </summary>
        public FolderRecommendations()
        {
        }
    }
}
