/*
 * Holds one line for the pole tables: its structures in order along the line, extra parts that get
 * their own column under Handle, and a conductor that may be null.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace QuaraVel.Core.Entities
{
    public class LinePolishBom
    {
        public string Name { get; set; }

        public string Number { get; set; }

        public string Handle { get; set; }

        public LinkedList<StructurePolishBom> Structures { get; set; } = new LinkedList<StructurePolishBom>();

        public ObservableCollection<Part> ExtraParts { get; set; } = new ObservableCollection<Part>();

        public Part Conductor { get; set; }

        public double PolylineLength { get; set; }
    }
}
