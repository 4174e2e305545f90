/*
 * Holds the editable data of one conductor. Each setter stores its value and then raises a change
 * notification under the property's own name, so bound views can refresh. The constructor creates
 * the two part collections. It hooks the same collection-changed handler to both, so adding or
 * removing items in either list goes through one handler.
 */
using System.Collections.ObjectModel;

namespace QuaraVel.Core.Entities
{
    public partial class Conductor : ObservableModelBase
    {
        public string Handle { get; set; }
        private string name;
        private TypeOfObject objectType;
        private string number;
        private ObservableCollection<Part> parts;
        private ObservableCollection<Part> parts_1m;
        private double length_dwg;
        private double length_redef;
        private bool useRedefLength;
        private double additionalPercent;
        private int multiplier;
        private double additionalLength1;
        private double additionalLength2;
        private string start;
        private string end;

        public string Name { get => name; set { name = value; OnPropertyChanged(nameof(Name)); } }
        public TypeOfObject ObjectType { get => objectType; set { objectType = value; OnPropertyChanged(nameof(ObjectType)); } }
        public string Number { get => number; set { number = value; OnPropertyChanged(nameof(Number)); } }
        public ObservableCollection<Part> Parts { get => parts; set { parts = value; OnPropertyChanged(nameof(Parts)); } }
        public ObservableCollection<Part> Parts_1m { get => parts_1m; set { parts_1m = value; OnPropertyChanged(nameof(Parts_1m)); } }
        public double Length_dwg { get => length_dwg; set { length_dwg = value; OnPropertyChanged(nameof(Length_dwg)); } }
        public double Length_redef { get => length_redef; set { length_redef = value; OnPropertyChanged(nameof(Length_redef)); } }
        public bool UseRedefLength { get => useRedefLength; set { useRedefLength = value; OnPropertyChanged(nameof(UseRedefLength)); } }
        public double AdditionalPercent { get => additionalPercent; set { additionalPercent = value; OnPropertyChanged(nameof(AdditionalPercent)); } }
        public int Multiplier { get => multiplier; set { multiplier = value; OnPropertyChanged(nameof(Multiplier)); } }
        public double AdditionalLength1 { get => additionalLength1; set { additionalLength1 = value; OnPropertyChanged(nameof(AdditionalLength1)); } }
        public double AdditionalLength2 { get => additionalLength2; set { additionalLength2 = value; OnPropertyChanged(nameof(AdditionalLength2)); } }
        public string Start { get => start; set { start = value; OnPropertyChanged(nameof(Start)); } }
        public string End { get => end; set { end = value; OnPropertyChanged(nameof(End)); } }

        /// <summary>
        /// The collections are created through the property setters, so change notifications for
        /// Parts and Parts_1m are already raised during construction.
        /// </summary>
        public Conductor()
        {
            
            Parts = new ObservableCollection<Part>();
            // The handler is attached to the instance created on the line above. A collection
            // assigned later through the Parts or Parts_1m setter does not get it from this
            // constructor.
            Parts.CollectionChanged += Parts_CollectionChanged;
            
            Parts_1m = new ObservableCollection<Part>();
            Parts_1m.CollectionChanged += Parts_CollectionChanged;
        }
    }

   
}
