using System.Collections.ObjectModel;
using QuaraVel.Resources;

namespace QuaraVel.Core.Entities
{
    public partial class LinearObj : ObservableModelBase
    {
        /// <summary>
        /// Handle has no change notification, unlike the other properties, so bound views are not
        /// refreshed when it is set.
        /// </summary>
        public string Handle { get; set; }

        private string name;
        /// <summary>
        /// Name of the linear object.
        /// </summary>
        public string Name
        {
            get => name;
            set { name = value; OnPropertyChanged(nameof(Name)); }
        }

        private TypeOfObject objectType;
        /// <summary>
        /// Nominee of the linear object.
        /// </summary>
        public TypeOfObject ObjectType
        {
            get => objectType;
            set { objectType = value; OnPropertyChanged(nameof(ObjectType)); }
        }

        private string number;
        /// <summary>
        /// Number of triplet to which the object belongs.
        /// </summary>
        public string Number
        {
            get => number;
            set { number = value; OnPropertyChanged(nameof(Number)); }
        }

        private ObservableCollection<Part> parts;
        /// <summary>
        /// Collection of parts of the linear object.
        /// </summary>
        public ObservableCollection<Part> Parts
        {
            get => parts;
            set { parts = value; OnPropertyChanged(nameof(Parts)); }
        }

        private ObservableCollection<Part> parts_1m;
        /// <summary>
        /// Collection of parts of the linear object for 1m.
        /// </summary>
        public ObservableCollection<Part> Parts_1m
        {
            get => parts_1m;
            set { parts_1m = value; OnPropertyChanged(nameof(Parts_1m)); }
        }

        /// <summary>
        /// Length_dwg always keeps the drawn value. Length_redef does not replace it, and which one
        /// applies is chosen by UseRedefLength.
        /// </summary>
        private double length_dwg;
        /// <summary>
        /// Въведена дължина на частта от линеен обект 1:1000.
        /// </summary>
        public double Length_dwg
        {
            get => length_dwg;
            set { length_dwg = value; OnPropertyChanged(nameof(Length_dwg)); }
        }

        private double length_redef;
        /// <summary>
        /// Length written manually.
        /// </summary>
        public double Length_redef
        {
            get => length_redef;
            set { length_redef = value; OnPropertyChanged(nameof(Length_redef)); }
        }

        /// <summary>
        /// False by default, so a new object uses the drawn length until the manual length is
        /// switched on.
        /// </summary>
        private bool useRedefLength;
        /// <summary>
        /// It use written Length.
        /// </summary>
        public bool UseRedefLength
        {
            get => useRedefLength;
            set { useRedefLength = value; OnPropertyChanged(nameof(UseRedefLength)); }
        }

        private string headingUserValue = string.Empty;
        public string HeadingUserValue
        {
            get => headingUserValue;
            set { headingUserValue = value; OnPropertyChanged(nameof(HeadingUserValue)); }
        }
        
       
        public LinearObj()
        {
            // Both collections are created here, so Parts and Parts_1m are non-null after
            // construction. Assigning a new collection to either property later does not attach
            // Parts_CollectionChanged to it.
            Parts = new ObservableCollection<Part>();
            // Parts and Parts_1m share one handler, so any reaction to adding or removing items
            // must hold for both collections.
            Parts.CollectionChanged += Parts_CollectionChanged;

            Parts_1m = new ObservableCollection<Part>();
            Parts_1m.CollectionChanged += Parts_CollectionChanged;

            // The string fields start empty rather than null, so bound views and string operations
            // get a value from the start.
            Handle = string.Empty;
            Number = string.Empty;
            Length_dwg = default(double);
            Length_redef = default(double);
            UseRedefLength = false;
        }
    }
}
