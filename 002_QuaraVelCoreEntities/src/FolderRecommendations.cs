namespace QuaraVel.Core.Entities
{
    /// <summary>
    /// Adds no members; all folder tree state and behaviour come from FolderTreeView.
    /// </summary>
    public class FolderRecommendations : FolderTreeView
    {
        /// <summary>
        /// Explicit parameterless constructor, so instances can be created without arguments.
        /// </summary>
        public FolderRecommendations()
        {
        }
    }
}
