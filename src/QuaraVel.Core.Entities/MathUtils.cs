using System;
using System.Linq;

namespace QuaraVel.Core.Entities
{
    public static class MathUtils
    {
        /// <summary>
        /// Gets 3d distance in meters
        /// </summary>
        /// <param name="p0"></param>
        /// <param name="p1"></param>
        /// <returns></returns>
        public static double GetDistance(SimplePoint3D p0, SimplePoint3D p1)
        {
            return Math.Sqrt(
                Math.Pow(p1.X - p0.X, 2.0) +
                Math.Pow(p1.Y - p0.Y, 2.0) +
                Math.Pow(p1.Z - p0.Z, 2.0)
            );
        }

        /// <summary>
        /// Piecewise linear interpolation; X must be sorted ascending and Y at least as long as X.
        /// Example: X {0,10}, Y {0,100}, x 4 gives 40.
        /// </summary>
        public static double Linterp(double[] X, double[] Y, double x)
        {
            // https://stackoverflow.com/questions/16688686/what-is-liner-interpolation-in-c-sharp
            // https://www.math-praktikum.de/Wissenssammlung/Lineare%20Interpolation/

            double x0 = 0;
            double y0 = 0;
            double x1 = 0;
            double y1 = 0;
            if (X.Length > 0 && x >= X[X.Length - 1])
            {
                return Y[X.Length - 1];
            }

            // Takes the first segment whose right end is above x.
            for (int i = 1; i < X.Count(); i++)
            {
                if (x < X[i])
                {
                    x0 = X[i - 1];
                    y0 = Y[i - 1];
                    x1 = X[i];
                    y1 = Y[i];
                    break;
                }
            }

            // Only with fewer than two X values can all four values stay 0; this then divides 0
            // by 0, giving NaN.
            return y0 + ((y1 - y0) * (x - x0)) / (x1 - x0);
        }

        public static double Asinh(double x)
        {
            // Inverse hyperbolic sine, ln(x + sqrt(x² + 1)).
            return Math.Log(x + Math.Sqrt(x * x + 1));
        }

        /// <summary>
        /// Treats Y as the horizontal axis and Z as vertical, and returns the point on the line
        /// through both points at the given Y, with X set to 0.
        /// </summary>
        public static SimplePoint3D GetPointOnLine(SimplePoint3D point1, SimplePoint3D point2, double y)
        {
            // https://mathplanet.com/education/algebra-2/conic-sections/line-between-two-points

            var x1 = point1.Y;
            var y1 = point1.Z;
            var x2 = point2.Y;
            var y2 = point2.Z;

            // Ако точките са на вертикална линия - няма да можем да сметнем нищо
            if (x2 - x1 == 0)
            {
                throw new ArgumentOutOfRangeException();
            }

            // Example: (Y 0, Z 10) and (Y 10, Z 20) at y 5 give Z 15.
            var zCalc = (y - x1) * (y2 - y1) / (x2 - x1) + y1;
            return new SimplePoint3D(0, y, zCalc);
        }
    }
}
