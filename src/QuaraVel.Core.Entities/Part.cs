/*
 * Describes a part with catalog fields and the user-set UseInTheBOM, Quantity and Comment. Only
 * those three raise change notifications, so bindings to the other properties do not refresh when
 * they change.
 */
namespace QuaraVel.Core.Entities
{
    public class Part : BaseNotifyPropertyChanged
    {
        private bool useInTheBOM;
        private double quantity;
        private string comment;

        public int Id_default_heading { get; set; }
        public int Id_group { get; set; }
        public string ID_element { get; set; }
        /// <summary>
        /// Alias of ID_element, so both names read and write the same value.
        /// </summary>
        public string Id { get => ID_element; set => ID_element = value; }
        public string LongName { get; set; }
        public string Code { get; set; }
        public string Supplier { get; set; }
        public string Unit { get; set; }
        public double Weight { get; set; }

        public bool UseInTheBOM
        {
            get
            {
                return this.useInTheBOM;
            }
            set
            {
                this.useInTheBOM = value;
                OnPropertyChanged("UseInTheBOM");
            }
        }
        public double Quantity
        {
            get
            {
                return this.quantity;
            }
            set
            {
                this.quantity = value;
                OnPropertyChanged("Quantity");
            }
        }
        public string Comment
        {
            get
            {
                return this.comment;
            }
            set
            {
                this.comment = value;
                OnPropertyChanged("Comment");
            }
        }

        public bool IDnotFound { get; set; }
        public bool IsUserPart { get; set; }

        public string TargetHeaderName { get; set; }
        public int TargetHeaderOrder { get; set; }

        /// <summary>
        /// Empty text for a zero weight; other values use double.ToString under the current
        /// culture.
        /// </summary>
        public string WeightToString
        {
            get
            {
                if (Weight == 0) return string.Empty;

                return Weight.ToString();
            }
        }

        /// <summary>
        /// Shallow copy: value and string fields are copied, and reference-type fields are shared
        /// with the original.
        /// </summary>
        public Part Clone()
        {
            return (Part)this.MemberwiseClone();
        }
    }
}
