/*
 * Wraps a fixed Work with editable heading name, heading order and number values.
 */
namespace QuaraVel.Core.Entities
{
    public class WorkDTO
    {
        public Work Work { get; }
        public string HeadingName { get; set; }
        public int HeadingOrder { get; set; }
        public string Number { get; set; }

        public WorkDTO(Work work)
        {
            Work = work;
        }
    }
}
