/*
 * Models a placed structure with a name, number, object type, block and scheme symbol, part and
 * work collections, coordinates and three texts. Description, Project and Drawing each return a
 * user value when their override flag is set and a database value otherwise. The user-value
 * setters announce both themselves and the derived text. Toggling a flag announces only the flag,
 * and the database values raise no notification at all. Handle, the coordinates, HeadingUserValue
 * and MultilineNameIsAllowed are plain auto-properties with no notification.
 */
namespace QuaraVel.Core.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    using QuaraVel.Resources;

    public partial class Structure : ObservableModelBase
    {
        public String Handle { get; set; }
        public String HeadingUserValue { get; set; } = string.Empty;
        string name;

        TypeOfObject objectType;

        string number;

        ObservableCollection<Part> parts;

        ObservableCollection<Work> works;

        string blockName;

        string schemeSymbol;

        /// <summary>
        /// User values start as empty strings, while the database values stay null until set.
        /// </summary>
        string descriptionUserValue = string.Empty;
        string projectUserValue = string.Empty;
        string drawingUserValue = string.Empty;

        /// <summary>
        /// All three flags start false, so the texts show the database values by default.
        /// </summary>
        bool overrideDescription;
        bool overrideDrawing;
        /// <summary>
        /// Backs OverrideProject.
        /// </summary>
        bool overrideProjectName;

        public String Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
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

        public String Number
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
                // Assigning a new collection raises Parts but attaches no CollectionChanged
                // handler; only the collection made in the constructor is subscribed.
                parts = value;
                OnPropertyChanged("Parts");
            }
        }

        public ObservableCollection<Work> Works
        {
            get
            {
                return works;
            }

            set
            {
                // As with Parts, a replacement collection gets no CollectionChanged handler from
                // this setter.
                works = value;
                OnPropertyChanged("Works");
            }
        }

        public String BlockName
        {
            get
            {
                return blockName;
            }

            set
            {
                blockName = value;
                OnPropertyChanged("BlockName");
            }
        }

        public String SchemeSymbol
        {
            get
            {
                return schemeSymbol;
            }

            set
            {
                schemeSymbol = value;
                OnPropertyChanged("SchemeSymbol");
            }
        }

        public Double X { get; set; }
        public Double Y { get; set; }
        public Double Z { get; set; }

        /// <summary>
        /// Returns the name up to its first Environment.NewLine, trimmed; for "P-12" + NewLine +
        /// "Anchor" it gives "P-12". Null or whitespace names give an empty string, and a name
        /// without that separator is returned untrimmed. Changing Name raises no notification for
        /// this property.
        /// </summary>
        public String Name_firstRow
        {
            get
            {
                if (String.IsNullOrWhiteSpace(Name))
                {
                    return String.Empty;
                }

                String str = String.Copy(Name);

                if (Name.Contains(Environment.NewLine))
                {
                    // Trim runs only on this branch, after cutting at the first separator.
                    str = str.Remove(str.IndexOf(Environment.NewLine)).Trim();
                }

                return str;
            }
        }

        public String Description
        {
            get
            {
                // The flag alone picks the source, so an empty user value still wins once
                // OverrideDescription is true.
                if (!OverrideDescription)
                {
                    return this.DescriptionDbValue;
                }
                else
                {
                    return this.DescriptionUserValue;
                }
            }
        }

        public String Project
        {
            get
            {
                if (!OverrideProject)
                {
                    return this.ProjectDbValue;
                }
                else
                {
                    return this.ProjectUserValue;
                }
            }
        }

        public String Drawing
        {
            get
            {
                if (!OverrideDrawing)
                {
                    return this.DrawingDbValue;
                }
                else
                {
                    return this.DrawingUserValue;
                }
            }
        }

        public String DescriptionUserValue
        {
            get
            {
                return descriptionUserValue;
            }
            set
            {
                descriptionUserValue = value;
                OnPropertyChanged("DescriptionUserValue");
                // Description is announced too, since it may return this value.
                OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Raises no notification, so bindings on Description do not see a new database value until
        /// another change announces it.
        /// </summary>
        public String DescriptionDbValue { get; set; }

        public String ProjectUserValue
        {
            get
            {
                return projectUserValue;
            }
            set
            {
                projectUserValue = value;
                OnPropertyChanged("ProjectUserValue");
                OnPropertyChanged("Project");
            }
        }

        public String ProjectDbValue { get; set; }

        public String DrawingUserValue
        {
            get
            {
                return drawingUserValue;
            }
            set
            {
                drawingUserValue = value;
                OnPropertyChanged("DrawingUserValue");
                OnPropertyChanged("Drawing");
            }
        }

        public String DrawingDbValue { get; set; }

        public Boolean OverrideDescription
        {
            get
            {
                return overrideDescription;
            }
            set
            {
                overrideDescription = value;
                OnPropertyChanged("OverrideDescription");
            }
        }

        public Boolean OverrideDrawing
        {
            get
            {
                return overrideDrawing;
            }
            set
            {
                overrideDrawing = value;
                OnPropertyChanged("OverrideDrawing");
            }
        }

        public Boolean OverrideProject
        {
            get
            {
                return overrideProjectName;
            }
            set
            {
                overrideProjectName = value;
                OnPropertyChanged("OverrideProject");
            }
        }

        public Boolean MultilineNameIsAllowed { get; set; }

        public Structure()
        {
            // Each collection is created through its setter, which raises Parts or Works. Only
            // then does it get its CollectionChanged handler, which fires on every later add or
            // remove.
            this.Parts = new ObservableCollection<Part>();
            this.Parts.CollectionChanged += Parts_CollectionChanged;

            this.Works = new ObservableCollection<Work>();
            this.Works.CollectionChanged += Works_CollectionChanged;
        }
    }
}
