namespace QuaraVel.Core.Entities
{
    // Таблица RatingProperties-usr от базата данни user.db
    public class WorkUserDB
	{
        /// <summary>
        /// Work id with its quantity, as in WorkCadModel.
        /// </summary>
        public string Id { get; set; }
        public double Quantity { get; set; }
    }
}
