/*
 * A named, ordered node in the bill of materials tree, holding nested subsections and a map from
 * each part to its number string.
 */
using QuaraVel.Resources;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace QuaraVel.Core.Entities
{
    public class Section
    {
        public string Name { get; set; }
        public string Number { get; set; }
        public int Order { get; set; }
        public ObservableCollection<Section> Headers { get; set; }
        /// <summary>
        /// Each value stays empty until a Numerate pass writes that part's number.
        /// </summary>
        public Dictionary<Part, string> Parts { get; set; }

        public Section(string name, int order)
        {
            Name = name;
            Number = string.Empty;
            Order = order;
            Parts = new Dictionary<Part, string>();
            Headers = new ObservableCollection<Section>();
        }
    }
}
