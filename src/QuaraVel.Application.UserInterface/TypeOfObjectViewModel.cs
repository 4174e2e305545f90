/*
 * Bindable on/off entry holding an id and a localized name; only IsOn raises change notifications.
 */
using QuaraVel.Core.Entities;

namespace QuaraVel.Application.UserInterface
{
    public class TypeOfObjectViewModel : BaseNotifyPropertyChanged
    {
        private bool isOn;

        public string Id { get; set; }
        public string LocalizedName { get; set; }

        public bool IsOn
        {
            get { return isOn; }
            set
            {
                isOn = value;
                OnPropertyChanged("IsOn");
            }
        }

        public TypeOfObjectViewModel(string id, string name, bool isOn)
        {
            Id = id;
            LocalizedName = name;
            // Assigns the field, not the property, so no PropertyChanged is raised during
            // construction.
            this.isOn = isOn;
        }
    }
}
