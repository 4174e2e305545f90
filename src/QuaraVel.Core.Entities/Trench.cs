/*
 * Defines a trench as a bindable model whose state lives in private fields, exposed through
 * properties that raise OnPropertyChanged with their own name whenever they are set. The trench
 * holds two observable part collections, Parts and Parts_1m, a drawing length alongside a
 * user-redefined length with a flag between them, cross-section sizes, a sand layer thickness and
 * a tilt angle. The constructor takes the underlayer part, creates both collections, attaches one
 * shared change handler to them, and then fills in the defaults. SetSandLayerToDefaultValue later
 * restores the sand layer to the same constant the constructor uses.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace QuaraVel.Core.Entities
{
    public partial class Trench : ObservableModelBase
    {
        /// <summary>
        /// Both the constructor and SetSandLayerToDefaultValue use this value, so changing it
        /// changes the initial sand layer and the reset value together.
        /// </summary>
        private const double SANDLAYER_DEFAULT = 0.3d;

        /// <summary>
        /// These are the backing fields for the notifying properties, and writing one of them
        /// directly changes state without raising OnPropertyChanged.
        /// </summary>
        private string name;
        private TypeOfObject objectType;
        private string number;
        private ObservableCollection<Part> parts;
        private ObservableCollection<Part> parts_1m;
        private double length_dwg;
        private double length_redef;
        private bool useRedefLength;
        private double width;
        private double depth;
        private double sandLlayer;
        private int tiltAngle;
        private bool isStandard;
        /// <summary>
        /// Only this field starts as an empty string. Name and the other unset reference fields
        /// stay null until they are assigned.
        /// </summary>
        private string headingUserValue = string.Empty;

        /// <summary>
        /// Handle is an auto-property, as is Underlayer, so assigning either one raises no change
        /// notification.
        /// </summary>
        public string Handle { get; set; }

        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
                // Every setter raises the event on each assignment, even when the value is
                // unchanged, and passes the property name as a literal string. If a property is
                // renamed, its string must be renamed with it.
                OnPropertyChanged("Name");
            }
        }

        public TypeOfObject ObjectType
        {
            get
            {
                return objectType;
            }

            set
            {
                objectType = value;
                OnPropertyChanged("ObjectType");
            }
        }

        public string Number
        {
            get
            {
                return number;
            }

            set
            {
                number = value;
                OnPropertyChanged("Number");
            }
        }
        public ObservableCollection<Part> Parts
        {
            get
            {
                return parts;
            }

            set
            {
                parts = value;
                OnPropertyChanged("Parts");
            }
        }

        public ObservableCollection<Part> Parts_1m
        {
            get
            {
                return parts_1m;
            }

            set
            {
                parts_1m = value;
                OnPropertyChanged("Parts_1m");
            }
        }

        public double Length_dwg
        {
            get
            {
                return length_dwg;
            }

            set
            {
                length_dwg = value;
                OnPropertyChanged("Length_dwg");
            }
        }

        public double Length_redef
        {
            get
            {
                return length_redef;
            }

            set
            {
                length_redef = value;
                OnPropertyChanged("Length_redef");
            }
        }

        public bool UseRedefLength
        {
            get
            {
                return useRedefLength;
            }

            set
            {
                useRedefLength = value;
                OnPropertyChanged("UseRedefLength");
            }
        }

        public double Width
        {
            get
            {
                return width;
            }

            set
            {
                width = value;
                OnPropertyChanged("Width");
            }
        }

        public double Depth
        {
            get
            {
                return depth;
            }

            set
            {
                depth = value;
                OnPropertyChanged("Depth");
            }
        }

        public double SandLlayer
        {
            get
            {
                return sandLlayer;
            }

            set
            {
                sandLlayer = value;
                OnPropertyChanged("SandLlayer");
            }
        }

        public string HeadingUserValue
        {
            get
            {
                return headingUserValue;
            }

            set
            {
                headingUserValue = value;
                OnPropertyChanged("HeadingUserValue");
            }
        }

        public int TiltAngle
        {
            get
            {
                return tiltAngle;
            }

            set
            {
                tiltAngle = value;
                OnPropertyChanged("TiltAngle");
            }
        }

        public bool IsStandard
        {
            get
            {
                return isStandard;
            }

            set
            {
                isStandard = value;
                OnPropertyChanged("IsStandard");
            }
        }

        public Part Underlayer { get; set; }


        public Trench(Part underlayer)
        {
            Underlayer = underlayer;

            Parts = new ObservableCollection<Part>();
            // The constructor attaches Parts_CollectionChanged to both collections, so adding or
            // removing items in either Parts or Parts_1m runs the same handler.
            Parts.CollectionChanged += Parts_CollectionChanged;

            Parts_1m = new ObservableCollection<Part>();
            Parts_1m.CollectionChanged += Parts_CollectionChanged;

            // Name, Width, Depth and TiltAngle are not set here, so they keep their type defaults
            // of null or zero.
            Handle = string.Empty;
            Number = "ТК-1";

            // The defaults go through the property setters, so each of these lines also raises
            // OnPropertyChanged during construction.
            Length_dwg = 0;
            Length_redef = 0;
            UseRedefLength = false;

            SandLlayer = SANDLAYER_DEFAULT;
            IsStandard = false;
        }

        /// <summary>
        /// The reset goes through the setter, so it both restores the constant and raises the
        /// SandLlayer change notification.
        /// </summary>
        public void SetSandLayerToDefaultValue()
        {
            SandLlayer = SANDLAYER_DEFAULT;
        }
    }
}
