/*
 * Holds the name of a chosen pole, with flags for whether it came from the user database and
 * whether the name was not found; every setter raises PropertyChanged.
 */
using System;

namespace QuaraVel.Core.Entities
{
    public class SelectedPole : BaseNotifyPropertyChanged
    {
        string name;

        bool takenFromUserDB;

        bool nameIsNotFound;

        public String Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
                // Changing the name or its source also announces NameIsNotFound, though neither
                // setter changes that flag, so bindings re-read it.
                OnPropertyChanged("Name");
                OnPropertyChanged("NameIsNotFound");
            }
        }

        public Boolean TakenFromUserDB
        {
            get
            {
                return takenFromUserDB;
            }

            set
            {
                takenFromUserDB = value;
                OnPropertyChanged("TakenFromUserDB");
                OnPropertyChanged("NameIsNotFound");
            }
        }

        /// <summary>
        /// Left out of XML serialization, so after XmlSerializer loads an object this keeps the
        /// constructor's value of true.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Boolean NameIsNotFound
        {
            get
            {
                return nameIsNotFound;
            }

            set
            {
                nameIsNotFound = value;
                OnPropertyChanged("NameIsNotFound");
            }
        }

        public SelectedPole()
        {
            Name = "-";
            TakenFromUserDB = false;
            NameIsNotFound = true;
        }
    }
}
