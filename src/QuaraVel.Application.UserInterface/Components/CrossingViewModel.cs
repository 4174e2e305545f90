/*
 * Models one wire crossing from two pole base heights, the wire's height above each pole base, the
 * mid-span sag, the span, and the crossed object's height and distance from pole 1. From these it
 * derives the wire's clearance over the object and its sag there. Each input setter raises
 * PropertyChanged and then runs Calculate, which writes both results through their own setters so
 * bound views are notified of them too. The indexer supplies IDataErrorInfo range checks.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using SLCore.ViewModels;
using QuaraVel.Resources;

namespace QuaraVel.Application.UserInterface.Components
{
    public class CrossingViewModel : BaseViewModel, IDataErrorInfo
    {
        /// <summary>
        /// Constructors assign these fields directly, bypassing the setters, so Calculate runs once
        /// after all inputs are in place rather than once per value.
        /// </summary>
        private string crossing_Number;
        private string pole1_Number;
        private string pole2_Number;
        private double pole1_Z;
        private double pole2_Z;
        private double object_Z;
        private double object_DistanceToPole1;
        private double span;
        private double wire_Z_onPole1;
        private double wire_Z_onPole2;
        private double wire_SagMid;
        private double wire_Sag;
        private double clearance;

        public string Crossing_Number
        {
            get => crossing_Number;
            set
            {
                crossing_Number = value;
                OnPropertyChanged("Crossing_Number");
            }
        }

        public string Pole1_Number
        {
            get => pole1_Number;
            set
            {
                pole1_Number = value;
                OnPropertyChanged("Pole1_Number");
            }
        }

        public string Pole2_Number
        {
            get => pole2_Number;
            set
            {
                pole2_Number = value;
                OnPropertyChanged("Pole2_Number");
            }
        }

        public double Pole1_Z
        {
            get => pole1_Z;
            set
            {
                pole1_Z = value;
                OnPropertyChanged("Pole1_Z");
                Calculate();
            }
        }

        public double Pole2_Z
        {
            get => pole2_Z;
            set
            {
                pole2_Z = value;
                OnPropertyChanged("Pole2_Z");
                Calculate();
            }
        }

        public double Object_Z
        {
            get => object_Z;
            set
            {
                object_Z = value;
                OnPropertyChanged("Object_Z");
                Calculate();
            }
        }

        /// <summary>
        /// Span and Object_DistanceToPole1 are left out of XML output, so after deserializing they
        /// stay 0: Wire_Sag stays 0 and Clearance is just Pole1_Z − Object_Z until both are set
        /// again.
        /// </summary>
        [XmlIgnore]
        public double Object_DistanceToPole1
        {
            get => object_DistanceToPole1;
            set
            {
                object_DistanceToPole1 = value;
                OnPropertyChanged("Object_DistanceToPole1");
                Calculate();
            }
        }

        [XmlIgnore]
        public double Span
        {
            get => span;
            set
            {
                span = value;
                OnPropertyChanged("Span");
                Calculate();
            }
        }

        public double Wire_Z_onPole1
        {
            get => wire_Z_onPole1;
            set
            {
                wire_Z_onPole1 = value;
                OnPropertyChanged("Wire_Z_onPole1");
                Calculate();
            }
        }

        public double Wire_Z_onPole2
        {
            get => wire_Z_onPole2;
            set
            {
                wire_Z_onPole2 = value;
                OnPropertyChanged("Wire_Z_onPole2");
                Calculate();
            }
        }

        public double Wire_SagMid
        {
            get => wire_SagMid;
            set
            {
                wire_SagMid = value;
                OnPropertyChanged("Wire_SagMid");
                Calculate();
            }
        }

        /// <summary>
        /// Wire_Sag and Clearance do not call Calculate, because Calculate assigns them and would
        /// otherwise recurse without end.
        /// </summary>
        [XmlIgnore]
        public double Wire_Sag
        {
            get => wire_Sag;
            set
            {
                wire_Sag = value;
                OnPropertyChanged("Wire_Sag");
            }
        }

        [XmlIgnore]
        public double Clearance
        {
            get => clearance;
            set
            {
                clearance = value;
                OnPropertyChanged("Clearance");
            }
        }

        [XmlIgnore]
        public Action Save { get; set; }

        /// <summary>
        /// Span and distance stay 0 here, so both results start at 0, and the indexer flags Span
        /// and Object_DistanceToPole1 until they are set.
        /// </summary>
        public CrossingViewModel()
        {
            crossing_Number = "1";
            pole1_Number = "1";
            pole2_Number = "2";
            pole1_Z = 0.00d;
            pole2_Z = 0.00d;
            object_Z = 0.00d;
            wire_Z_onPole1 = 7.80;
            wire_Z_onPole2 = 7.80;
            wire_SagMid = 1.20;
            Calculate();
        }

        public CrossingViewModel(double span, double object_DistanceToPole1)
        {
            crossing_Number = "1";
            pole1_Number = "1";
            pole2_Number = "2";
            pole1_Z = 0.00d;
            pole2_Z = 0.00d;
            object_Z = 0.00d;
            this.object_DistanceToPole1 = object_DistanceToPole1;
            this.span = span;
            wire_Z_onPole1 = 7.80;
            wire_Z_onPole2 = 7.80;
            wire_SagMid = 1.20;
            Calculate();
        }

        /// <summary>
        /// Object_Z is taken relative to Pole1_Z because GetWire_Z measures from pole 1's base.
        /// Example: default heights, span 100 and distance 50 put the wire at 6.60, so Clearance =
        /// 6.60 − (0 − 0) = 6.60 and Wire_Sag = 1.20.
        /// </summary>
        private void Calculate()
        {
            Clearance = GetWire_Z(Object_DistanceToPole1) - (Object_Z - Pole1_Z);
            Wire_Sag = SagOfWire();
        }

        /// <summary>
        /// Height above pole 1's base at distance x: the straight line from Wire_Z_onPole1 at x = 0
        /// to Pole2_Z − Pole1_Z + Wire_Z_onPole2 at x = span, lowered by 4·Wire_SagMid·t·(1 − t)
        /// with t = x/span. This drop equals Wire_SagMid at mid-span. Both branches give this
        /// curve, since |dz| = −dz when dz &lt; 0. Example: 7.80 on both poles, sag 1.20, span 100
        /// and x = 50 give 7.80 − 0.5·(0 + 4·1.2·0.5) = 6.60.
        /// </summary>
        public double GetWire_Z(double x)
        {
            if (span == 0) return 0.0000d; //spanLength=0. Division by zero is not possible

            double dz = Pole1_Z + Wire_Z_onPole1 - (Pole2_Z + Wire_Z_onPole2);
            double result;

            if (dz >= 0)
                result = Wire_Z_onPole1 - (x / span * (dz + 4 * Wire_SagMid * (1 - x / span)));
            else
                result = Wire_Z_onPole1 + (x / span * (Math.Abs(dz) + 4 * Wire_SagMid * (x / span - 1)));

            return Math.Round(result, 2);
        }

        /// <summary>
        /// Gap, at the object's distance, between the chord from GetWire_Z(0) to GetWire_Z(span)
        /// and the wire itself. The first term is that chord's height, since GetWire_Z(0) is
        /// Wire_Z_onPole1 up to rounding. Example: span 100, distance 50 and default heights give
        /// (100·7.80 + 0·50)/100 − 6.60 = 1.20.
        /// </summary>
        public double SagOfWire()
        {
            if (span == 0) return 0.00d; //spanLength=0. Division by zero is not possible

            return Math.Round(((span * Wire_Z_onPole1
                + (GetWire_Z(span) - GetWire_Z(0)) * Object_DistanceToPole1) / span - GetWire_Z(Object_DistanceToPole1)), 2);
        }


        #region Item validating
        /// <summary>
        /// Returns an error text for a failing property and an empty string for valid or unlisted
        /// ones. Span and distance check each other: the distance must lie strictly between 0 and
        /// the span, so span 100 with distance 100 fails both.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Wire_Z_onPole1":
                        if (Wire_Z_onPole1 <= 0) return Res_Strings.valueMustBePositive2; break;
                    case "Wire_Z_onPole2":
                        if (Wire_Z_onPole2 <= 0) return Res_Strings.valueMustBePositive2; break;
                    case "Span":
                        if (Span <= 0 || Span <= Object_DistanceToPole1) return Res_Strings.cr_spanLengthError; break;
                    case "Object_DistanceToPole1":
                        if (Object_DistanceToPole1 <= 0 || Object_DistanceToPole1 >= Span)
                            return Res_Strings.cr_distanceToPole1Error; break;
                    case "Wire_SagMid":
                        if (Wire_SagMid <= 0) return Res_Strings.valueMustBePositive2; break;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Null means no object-level error; only the indexer reports problems.
        /// </summary>
        public string Error => null;
        #endregion


        #region Commands
        private RelayCommand okCommand;
        /// <summary>
        /// Built on first access and then reused; the command parameter is ignored.
        /// </summary>
        public RelayCommand OkCommand => okCommand ?? (okCommand = new RelayCommand(obj =>
        {
            DialogResult = true;
        }));

        #endregion
    }
}
