/*
 * Holds a part's element identifier, quantity, BOM flag and comment as settable properties, with
 * no logic or validation.
 */
namespace QuaraVel.Core.Entities
{
    public class PartUserDTO
    {
        public PartUserDTO()
        {

        }

        /// <summary>
        /// Starts as null because the constructor assigns nothing.
        /// </summary>
        public string ID_element
        {
            get;
            set;
        }

        //Item Quantity
        public double Quantity
        {
            get;
            set;
        }

        //User Attributes
        public bool UseInTheBOM
        {
            get;
            set;
        }

        public string Comment
        {
            get;
            set;
        }
    }
}
