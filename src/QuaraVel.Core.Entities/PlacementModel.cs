/*
 * Holds a list of placement variants and raises a change notification whenever the whole list is
 * replaced.
 */
using System.Collections.ObjectModel;

namespace QuaraVel.Core.Entities
{
    public class PlacementModel : BaseNotifyPropertyChanged
    {
        private ObservableCollection<PlacementVariant> variants;
        public ObservableCollection<PlacementVariant> Variants { get => variants; set { variants = value; OnPropertyChanged(nameof(Variants)); } }
    }
}
