/*
 * Models a wire spanning two poles over an object, and recomputes the wire height above the
 * object, the clearance to it and the sag there whenever any geometry input changes. Each input
 * setter raises its own change notification and then calls Calculate. Calculate sets the read-only
 * Clearance and Wire_Sag through private setters, so bindings see them update as well. GetWire_Z
 * gives the wire height at a distance along the span from a curve fixed by the two attachment
 * heights and the mid-span sag, and SagOfWire measures that curve against the straight line
 * between the attachments. The string indexer supplies per-property validation messages through
 * IDataErrorInfo.
 */
using QuaraVel.Resources;
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace QuaraVel.Core.Entities
{
    public class Crossing : BaseNotifyPropertyChanged, IDataErrorInfo
    {
        private string crossing_Number;
        private string pole1_Number;
        private string pole2_Number;
        /// <summary>
        /// pole1_Z, pole2_Z and object_Z are ground elevations, and wire_Z_onPole1/2 are added to
        /// them to get attachment heights; results are relative to pole1_Z.
        /// </summary>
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
            get { return crossing_Number; }
            set
            {
                crossing_Number = value;
                OnPropertyChanged("Crossing_Number");
            }
        }

        public string Pole1_Number
        {
            get { return pole1_Number; }
            set
            {
                pole1_Number = value;
                OnPropertyChanged("Pole1_Number");
            }
        }

        public string Pole2_Number
        {
            get { return pole2_Number; }
            set
            {
                pole2_Number = value;
                OnPropertyChanged("Pole2_Number");
            }
        }

        public double Pole1_Z
        {
            get { return pole1_Z; }
            set
            {
                pole1_Z = value;
                OnPropertyChanged("Pole1_Z");
                Calculate();
            }
        }

        public double Pole2_Z
        {
            get { return pole2_Z; }
            set
            {
                pole2_Z = value;
                OnPropertyChanged("Pole2_Z");
                Calculate();
            }
        }

        public double Object_Z
        {
            get { return object_Z; }
            set
            {
                object_Z = value;
                OnPropertyChanged("Object_Z");
                Calculate();
            }
        }

        /// <summary>
        /// Excluded from XML serialization, so a deserialized instance built through the
        /// parameterless constructor keeps this and Span at 0 until they are set, and GetWire_Z and
        /// SagOfWire return 0 meanwhile.
        /// </summary>
        [XmlIgnore]
        public double Object_DistanceToPole1
        {
            get { return object_DistanceToPole1; }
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
            get { return span; }
            set
            {
                span = value;
                OnPropertyChanged("Span");
                Calculate();
            }
        }

        public double Wire_Z_onPole1
        {
            get { return wire_Z_onPole1; }
            set
            {
                wire_Z_onPole1 = value;
                OnPropertyChanged("Wire_Z_onPole1");
                Calculate();
            }
        }

        public double Wire_Z_onPole2
        {
            get { return wire_Z_onPole2; }
            set
            {
                wire_Z_onPole2 = value;
                OnPropertyChanged("Wire_Z_onPole2");
                Calculate();
            }
        }

        public double Wire_SagMid
        {
            get { return wire_SagMid; }
            set
            {
                wire_SagMid = value;
                OnPropertyChanged("Wire_SagMid");
                Calculate();
            }
        }

        /// <summary>
        /// Derived only; Calculate sets it, which raises its change notification just as it does
        /// for Clearance.
        /// </summary>
        [XmlIgnore]
        public double Wire_Sag
        {
            get { return wire_Sag; }
            private set
            {
                wire_Sag = value;
                OnPropertyChanged("Wire_Sag");
            }
        }

        [XmlIgnore]
        public double Clearance
        {
            get { return clearance; }
            private set
            {
                clearance = value;
                OnPropertyChanged("Clearance");
            }
        }

        /// <summary>
        /// Fields are assigned directly, so no input setter fires; span and distance stay 0, and
        /// the closing Calculate gives Wire_Sag 0 and Clearance -(object_Z - pole1_Z), which is 0
        /// with these defaults.
        /// </summary>
        public Crossing()
        {
            crossing_Number = "1";
            pole1_Number = "1";
            pole2_Number = "2";
            pole1_Z = 0;
            pole2_Z = 0;
            object_Z = 0;
            wire_Z_onPole1 = 7.8;
            wire_Z_onPole2 = 7.8;
            wire_SagMid = 1.2;
            Calculate();
        }

        /// <summary>
        /// Same defaults plus the span geometry; with span 100 and distance 50, Calculate gives a
        /// wire height of 6.6, Clearance 6.6 and Wire_Sag 1.2.
        /// </summary>
        public Crossing(double span, double object_DistanceToPole1)
        {
            crossing_Number = "1";
            pole1_Number = "1";
            pole2_Number = "2";
            pole1_Z = 0;
            pole2_Z = 0;
            object_Z = 0;
            this.object_DistanceToPole1 = object_DistanceToPole1;
            this.span = span;
            wire_Z_onPole1 = 7.8;
            wire_Z_onPole2 = 7.8;
            wire_SagMid = 1.2;
            Calculate();
        }

        /// <summary>
        /// Clearance is the wire height at the object minus the object's elevation above pole1's
        /// base; a wire at 6.6 over an object with object_Z 2 and pole1_Z 0 gives 4.6.
        /// </summary>
        private void Calculate()
        {
            Clearance = GetWire_Z(object_DistanceToPole1) - (object_Z - pole1_Z);
            Wire_Sag = SagOfWire();
        }

        /// <summary>
        /// With t = x/span, both branches reduce to wire_Z_onPole1 - t*deltaZ -
        /// 4*wire_SagMid*t*(1-t): a straight line between the attachments, lowered by a parabola
        /// that is 0 at the poles and wire_SagMid at mid-span. It returns 0 for a zero span, and x
        /// outside 0..span is not clamped.
        /// </summary>
        public double GetWire_Z(double x)
        {
            if (span == 0)
            {
                return 0;
            }

            // Positive when pole1's attachment is higher; pole2_Z 2 with equal 7.8 wires gives -2,
            // and the else branch then yields 7.6 at mid-span with sag 1.2.
            double deltaZ = pole1_Z + wire_Z_onPole1 - (pole2_Z + wire_Z_onPole2);
            double wireZ;

            if (deltaZ >= 0)
            {
                wireZ = wire_Z_onPole1 - ((x / span) * (deltaZ + 4 * wire_SagMid * (1 - (x / span))));
            }
            else
            {
                wireZ = wire_Z_onPole1 + ((x / span) * (Math.Abs(deltaZ) + 4 * wire_SagMid * ((x / span) - 1)));
            }

            // Rounded to two decimals, and SagOfWire combines these rounded values.
            return Math.Round(wireZ, 2);
        }

        /// <summary>
        /// GetWire_Z(0) and GetWire_Z(span) are the attachment heights, so the first term is the
        /// straight chord's height at the object; the result is how far the wire hangs below that
        /// chord there, e.g. 7.8 - 6.6 = 1.2 at the middle of a level span of 100.
        /// </summary>
        public double SagOfWire()
        {
            if (span == 0)
            {
                return 0;
            }

            return Math.Round(
                ((span * wire_Z_onPole1 + ((GetWire_Z(span) - GetWire_Z(0)) * object_DistanceToPole1)) / span) -
                GetWire_Z(object_DistanceToPole1), 2);
        }

        /// <summary>
        /// Returns a message from Res_Strings when the named property is invalid and an empty
        /// string otherwise; unlisted properties always pass.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Wire_Z_onPole1":
                        {
                            return Wire_Z_onPole1 <= 0 ? Res_Strings.valueMustBePositive2 : string.Empty;
                        }
                    case "Wire_Z_onPole2":
                        {
                            return Wire_Z_onPole2 <= 0 ? Res_Strings.valueMustBePositive2 : string.Empty;
                        }
                    case "Span":
                        {
                            // Span and distance are checked against each other, so either message
                            // clears only once the other value fits too.
                            return Span <= 0 || Span <= Object_DistanceToPole1 ? Res_Strings.cr_spanLengthError : string.Empty;
                        }
                    case "Object_DistanceToPole1":
                        {
                            return Object_DistanceToPole1 <= 0 || Object_DistanceToPole1 >= Span ? Res_Strings.cr_distanceToPole1Error : string.Empty;
                        }
                    case "Wire_SagMid":
                        {
                            return Wire_SagMid <= 0 ? Res_Strings.valueMustBePositive2 : string.Empty;
                        }
                    default: return string.Empty;
                }
            }
        }

        /// <summary>
        /// Null means no object-level error, and validation is per property only.
        /// </summary>
        public string Error
        {
            get { return null; }
        }
    }
}
