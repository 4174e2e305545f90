/*
 * Gathers one crossing for a profile drawing: pole names and numbers, the crossed object type and
 * point, pole bottom and top points, the drawing scales and the calculation result. The lowest
 * fixing point of each pole is recomputed on every read from the sag-tension curves, using each
 * curve's first point for pole 1 and its last for pole 2.
 */
namespace QuaraVel.Core.Entities.Mech
{
    using System.Linq;

    public class CrossingDTO
    {
        public CrossingCalcResult CalcResult { get; set; }

        public string Pole1Number { get; set; }

        public string Pole2Number { get; set; }

        public string Pole1Name { get; set; }

        public string Pole2Name { get; set; }

        public CrossedObjectType CrossedObjectType { get; set; }

        public SimplePoint3D CrossedObject { get; set; }

        public SimplePoint3D Pole1Bottom { get; set; }

        public SimplePoint3D Pole1Top { get; set; }

        public SimplePoint3D Pole2Bottom { get; set; }

        public SimplePoint3D Pole2Top { get; set; }

        /// <summary> Scale denominators of the profile drawing: 500 means 1:500, horizontal (Y) and vertical (Z). </summary>
        public int ScaleYDivisor { get; set; }
        public int ScaleZDivisor { get; set; }

        private enum Pole
        {
            Pole1,
            Pole2
        }

        public SimplePoint3D Pole1LowestFixingPoint
        {
            get
            {
                return GetLowestFixingPoint(Pole.Pole1);
            }
        }

        public SimplePoint3D Pole2LowestFixingPoint
        {
            get
            {
                return GetLowestFixingPoint(Pole.Pole2);
            }
        }

        /// <summary>
        /// Needs CalcResult set and every curve non-empty, because First and Last throw on an empty
        /// list; with no results it returns null.
        /// </summary>
        private SimplePoint3D GetLowestFixingPoint(Pole pole)
        {
            SimplePoint3D lowest = null;
            foreach (var item in CalcResult.SagTensionResults)
            {
                SimplePoint3D point = pole == Pole.Pole1 ? item.Coordinates.First() : item.Coordinates.Last();
                // Only a strictly lower Z replaces the current pick, so equal heights keep the
                // earlier result; for Z values 12.0, 10.5, 10.5 it returns the first 10.5 point.
                if (lowest == null || point.Z < lowest?.Z)
                {
                    lowest = point;
                }
            }

            return lowest;
        }
    }
}
