namespace QuaraVel.Core.Entities
{
    /// <summary>
    /// Catalogue details of a work as shown to the user.
    /// </summary>
    public class WorkInfo
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Unit { get; set; }

        public int FolderId { get; set; }

        public bool IdNotFound { get; set; }

        public bool IsUserWork { get; set; }
    }
}
