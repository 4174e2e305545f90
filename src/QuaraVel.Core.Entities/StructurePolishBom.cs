/*
 * Describes one pole, or one service line when it sits in a pole's ServiceLines. PolishBom uses
 * Handle as a column name and Parts for quantities, and uses NextPoleDistance and RotationAngle to
 * split spans into sections; a structure with empty Parts at either end of a line counts as an
 * anchor.
 */
using System.Collections.ObjectModel;

namespace QuaraVel.Core.Entities
{
    public class StructurePolishBom
    {
        public TypeOfObject ObjectType { get; set; }

        public string Handle { get; set; }

        public string Name { get; set; }

        public string Number { get; set; }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }

        public double NextPoleDistance { get; set; }

        public double DistanceFromStartPointOfLine { get; set; }

        public double RotationAngle { get; set; }

        public ObservableCollection<Part> Parts { get; set; } = new ObservableCollection<Part>();

        public ObservableCollection<StructurePolishBom> ServiceLines { get; set; } = new ObservableCollection<StructurePolishBom>();
    }
}
