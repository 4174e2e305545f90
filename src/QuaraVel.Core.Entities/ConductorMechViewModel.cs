/*
 * Holds one conductor's name, tension, position, voltage, feeder number and span for a bindable
 * view, and turns its X/Y coordinates into screen pixels and its voltage into a color. Each setter
 * stores its value and raises change notices for itself and for the derived properties that read
 * it (ToolTip, Pixel_x, Pixel_y, ColorCircle), so bound views refresh them. Clone returns a
 * memberwise copy.
 */
using System;
using System.Windows.Media;

namespace QuaraVel.Core.Entities
{
    [Serializable]
    public class ConductorMechViewModel : BaseNotifyPropertyChanged, ICloneable
    {
        private string name;
        private double tn;
        /// <summary>
        /// Pixel mapping: one unit of X or Y is 20 pixels, with the origin drawn at (80, 300).
        /// </summary>
        private const double offset_x = 80.0;
        private const double offset_y = 300.0;
        private const double scale = 20.0;
        private double y;
        private double x;
        private double voltage;
        private int feederNumber;
        private double span;

        public string Name
        {
            get { return name; }
            set { name = value; OnPropertyChanged("Name"); OnPropertyChanged("ToolTip"); }
        }

        public double Tн
        {
            get { return tn; }
            set { tn = value; OnPropertyChanged("Tн"); OnPropertyChanged("ToolTip"); }
        }

        public double Y
        {
            get { return y; }
            set { y = value; OnPropertyChanged("Y"); OnPropertyChanged("ToolTip"); OnPropertyChanged("Pixel_y"); }
        }

        public double X
        {
            get { return x; }
            set { x = value; OnPropertyChanged("X"); OnPropertyChanged("Pixel_x"); }
        }

        public double Diameter
        {
            get { return 6.0; }
        }

        public double Pixel_x
        {
            // Subtracting half the diameter centers the circle on the point: X = 0.1 gives 0.1 *
            // 20 + 80 - 3 = 79.
            get { return X * scale + offset_x - Diameter / 2.0; }
        }

        public double Pixel_y
        {
            // Screen Y grows downward, so Y is subtracted from 300: Y = 7 gives 300 - 140 - 3 =
            // 157.
            get { return offset_y - Y * scale - Diameter / 2.0; }
        }

        public double Voltage
        {
            get { return voltage; }
            set { voltage = value; OnPropertyChanged("Voltage"); OnPropertyChanged("ColorCircle"); }
        }

        public Color ColorCircle
        {
            get
            {
                // Both thresholds are inclusive: 35000 is green, 1000 is dark blue, and anything
                // strictly between, such as 10000, is red.
                if (Voltage >= 35000.0)
                {
                    return Colors.Green;
                }

                if (Voltage <= 1000.0)
                {
                    return Colors.DarkBlue;
                }

                return Colors.Red;
            }
        }

        public int FeederNumber
        {
            get { return feederNumber; }
            set { feederNumber = value; OnPropertyChanged("FeederNumber"); OnPropertyChanged("ToolTip"); }
        }

        public double Span
        {
            get => span;
            set
            {
                span = value;
                OnPropertyChanged(nameof(Span));
            }
        }

        public string ToolTip
        {
            get
            {
                return string.Format("{0} (фидер {1})\n", Name, FeederNumber) + string.Format("Тн={0} Н\n", Tн) + string.Format("H={0} м", Y);
            }
        }

        /// <summary>
        /// Y, X and Voltage go through their setters and raise notifications, while name, tension,
        /// feeder and span are written straight to fields.
        /// </summary>
        public ConductorMechViewModel(string _name, double _voltage, int _feederNumber)
        {
            this.name = _name;
            this.tn = 7000;
            this.Y = 7;
            this.X = 0.1;
            this.Voltage = _voltage;
            this.feederNumber = _feederNumber;
            this.span = 0;
        }

        /// <summary>
        /// Leaves every numeric field at zero; XmlSerializer needs a public parameterless
        /// constructor to rebuild the items of Calculation.Conductors.
        /// </summary>
        public ConductorMechViewModel()
        {
            this.name = "000";
        }

        public ConductorMechViewModel(string _name)
        {
            this.name = _name;
            this.tn = 8e2;
            this.Y = 6.0;
            this.X = 0.0;
            this.Voltage = 4e2;
            this.feederNumber = 0;
            this.span = 25;
        }
        public object Clone()
        {
            // This class's own fields are values or a string, so the copy shares nothing mutable
            // with the original.
            return this.MemberwiseClone();
        }
    }
}
