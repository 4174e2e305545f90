/*
 * Turns mechanical input data and a crossing calculation result into canvas geometry for a side
 * drawing of one span: poles, the crossed object, conductor curves per climate mode, grid lines,
 * dimension lines and label positions. The constructor fixes the scales (300 units across the
 * span, 40 units per vertical meter), builds one point transformer and precomputes the curve
 * segments, grid lines and span text boxes. Point properties are transformed on every read, and
 * the label and line positions are chained offsets from those points. Changes to the input data
 * raise notifications only when CrossedObjectType changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Entities.Mech;

namespace QuaraVel.Application.UserInterface.Mech
{
    public class RightViewVM : BaseNotifyPropertyChanged
    {
        /// <summary>
        /// Built once in the constructor from the span and height range of that moment; later
        /// geometry edits in inputData do not rescale it.
        /// </summary>
        private readonly PointTransformerRirhtView transformer;
        private readonly InputData inputData;
        private readonly CrossingCalcResult calcResult;
        /// <summary>
        /// Standard gravity, used to convert newtons into kilograms-force in the tooltip text.
        /// </summary>
        private const double g = 9.80665;

        public SimplePoint2D Pole1Bottom
        {
            get
            {
                return transformer?.Transform(inputData.Pole1Bottom);
            }
        }

        public SimplePoint2D Pole1Top
        {
            get
            {
                return transformer?.Transform(inputData.Pole1Top);
            }
        }

        public SimplePoint2D Pole2Bottom
        {
            get
            {
                return transformer?.Transform(inputData.Pole2Bottom);
            }
        }

        public SimplePoint2D Pole2Top
        {
            get
            {
                return transformer?.Transform(inputData.Pole2Top);
            }
        }

        public SimplePoint2D CrossedObject
        {
            get
            {
                return transformer?.Transform(inputData.CrossedObject);
            }
        }

        /// <summary>
        /// Derived from the transformed CrossedObject on each read, shifted 3 units left and up;
        /// the conductor and line markers below use a shift of 2 instead.
        /// </summary>
        public SimplePoint2D CrossedObjectCircle
        {
            get
            {
                return new SimplePoint2D(CrossedObject.X - 3, CrossedObject.Y - 3);
            }
        }

        public SimplePoint2D PointOnConductor
        {
            get
            {
                return transformer?.Transform(calcResult.ControlMeasurement?.PointOnConductor);
            }
        }

        public SimplePoint2D PointOnConductorCircle
        {
            get
            {
                return new SimplePoint2D(PointOnConductor.X - 2, PointOnConductor.Y - 2);
            }
        }


        public SimplePoint2D PointOnLine
        {
            get
            {
                return transformer?.Transform(calcResult.ControlMeasurement?.PointOnLine);
            }
        }

        public SimplePoint2D PointOnLineCircle
        {
            get
            {
                return new SimplePoint2D(PointOnLine.X - 2, PointOnLine.Y - 2);
            }
        }

        public SimplePoint2D FixingPoint1
        {
            get
            {
                return transformer?.Transform(calcResult.ControlMeasurement.FixingPoint1);
            }
        }

        public SimplePoint2D FixingPoint2
        {
            get
            {
                return transformer?.Transform(calcResult.ControlMeasurement.FixingPoint2);
            }
        }

        public double Clearance
        {
            get
            {
                return calcResult.ControlMeasurement.Distance;
            }
        }

        /// <summary>
        /// Placed 25 units left of the object and 25 above the vertical midpoint between conductor
        /// point and object: conductor Y 200 and object Y 300 give Y 250 - 25 = 225.
        /// </summary>
        public SimplePoint2D ClearanceLabelPos
        {
            get
            {
                var x = CrossedObject.X - 25;
                var y = PointOnConductor.Y + (CrossedObject.Y - PointOnConductor.Y) / 2 - 25;
                return new SimplePoint2D(x, y);
            }
        }

        public double Sag
        {
            get
            {
                return calcResult.ControlMeasurement.Sag;
            }
        }

        /// <summary>
        /// Same scheme as the clearance label, but centred between the point on the line and the
        /// point on the conductor.
        /// </summary>
        public SimplePoint2D SagLabelPos
        {
            get
            {
                var x = CrossedObject.X - 25;
                var y = PointOnLine.Y + (PointOnConductor.Y - PointOnLine.Y) / 2 - 25;
                return new SimplePoint2D(x, y);
            }
        }

        /// <summary>
        /// Compares real heights in meters, not canvas coordinates: the sag label shows only when
        /// the crossed object lies below the conductor point.
        /// </summary>
        public bool SagLabelIsVisible
        {
            get
            {
                return calcResult.ControlMeasurement.CrossedObject.Z < calcResult.ControlMeasurement.PointOnConductor.Z;
            }
        }


        /// <summary>
        /// Filled once by the constructor; ZLinesRV holds horizontal lines labelled in meters,
        /// YLinesRV vertical lines labelled by distance along the span.
        /// </summary>
        public List<GridLine> ZLinesRV { get; set; }
        public List<GridLine> YLinesRV { get; set; }

        /// <summary>
        /// One list per climate mode; the constructor appends every result of that mode here, so
        /// several conductors in one mode share a list.
        /// </summary>
        public List<LineSegment> WindIceSegments { get; set; } = new List<LineSegment>();
        public List<LineSegment> WindSegments { get; set; } = new List<LineSegment>();
        public List<LineSegment> IceSegments { get; set; } = new List<LineSegment>();
        public List<LineSegment> TminSegments { get; set; } = new List<LineSegment>();
        public List<LineSegment> TaSegments { get; set; } = new List<LineSegment>();
        public List<LineSegment> TmaxSegments { get; set; } = new List<LineSegment>();
        public List<LineSegment> T15Segments { get; set; } = new List<LineSegment>();


        /// <summary>
        /// The number box sits 54 units above the pole top and the name box 27 above it, stacking
        /// the number over the name.
        /// </summary>
        public SimplePoint2D Pole1NumberTxtBoxPos
        {
            get
            {
                return new SimplePoint2D(Pole1Top.X - 10, Pole1Top.Y - 54);
            }
        }

        public SimplePoint2D Pole2NumberTxtBoxPos
        {
            get
            {
                return new SimplePoint2D(Pole2Top.X - 10, Pole2Top.Y - 54);
            }
        }

        public SimplePoint2D Pole1NameTxtBoxPos
        {
            get
            {
                return new SimplePoint2D(Pole1Top.X - 10, Pole1Top.Y - 27);
            }
        }

        public SimplePoint2D Pole2NameTxtBoxPos
        {
            get
            {
                return new SimplePoint2D(Pole2Top.X - 10, Pole2Top.Y - 27);
            }
        }


        public SimplePoint2D SpanTxtBoxPos { get; set; }
        public SimplePoint2D DistToObjectTxtBoxPos { get; set; }

        /// <summary>
        /// Pole 1's box sits 90 units left of its pole bottom; pole 2's and the object's boxes sit
        /// 20 units to the right, all 40 units up.
        /// </summary>
        public SimplePoint2D Pole1AltitudeTxtBoxPos
        {
            get
            {
                return new SimplePoint2D(Pole1Bottom.X - 90, Pole1Bottom.Y - 40);
            }
        }

        public SimplePoint2D Pole2AltitudeTxtBoxPos
        {
            get
            {
                return new SimplePoint2D(Pole2Bottom.X + 20, Pole2Bottom.Y - 40);
            }
        }

        public SimplePoint2D ObjectAltitudeTxtBoxPos
        {
            get
            {
                return new SimplePoint2D(CrossedObject.X + 20, CrossedObject.Y - 40);
            }
        }


        /// <summary>
        /// The leader from pole 1's box starts 55 units right of the box's X, while pole 2's and
        /// the object's start at the box's X; each is 23 units below the box's Y.
        /// </summary>
        public SimplePoint2D Pole1AltitudeExtLine
        {
            get
            {
                return new SimplePoint2D(Pole1AltitudeTxtBoxPos.X + 55, Pole1AltitudeTxtBoxPos.Y + 23);
            }
        }

        public SimplePoint2D Pole2AltitudeExtLine
        {
            get
            {
                return new SimplePoint2D(Pole2AltitudeTxtBoxPos.X, Pole2AltitudeTxtBoxPos.Y + 23);
            }
        }

        public SimplePoint2D ObjectAltitudeExtLine
        {
            get
            {
                return new SimplePoint2D(ObjectAltitudeTxtBoxPos.X, ObjectAltitudeTxtBoxPos.Y + 23);
            }
        }


        /// <summary>
        /// Fixed drawing width of the span; the horizontal scale is this width divided by the span
        /// length.
        /// </summary>
        public double SpanAreaWidth { get { return 300; } }

        /// <summary>
        /// Set in the constructor to the whole-meter height range times 40.
        /// </summary>
        public double SpanAreaHeight { get; set; }

        public double PaddingLeft { get { return 95; } }
        public double PaddingTop { get { return 65; } }
        public double PaddingRight { get { return 80; } }
        public double PaddingBottom { get { return 80; } }

        public double RVCanvasHeight { get; set; }
        /// <summary>
        /// Constant 95 + 300 + 80 = 475 units.
        /// </summary>
        public double RVCanvasWidth { get { return PaddingLeft + SpanAreaWidth + PaddingRight; } }

        /// <summary>
        /// Dimension lines sit below the span area; with a height of 480 the object line is at 582
        /// and the span line at 610, and the extension lines end 5 units lower, at 587 and 615.
        /// </summary>
        public double ObjectDimLineY { get { return PaddingTop + SpanAreaHeight + 37; } }
        public double SpantDimLineY { get { return PaddingTop + SpanAreaHeight + 65; } }
        public double ObjectExtLineY { get { return ObjectDimLineY + 5; } }
        public double SpanExtLineY { get { return SpantDimLineY + 5; } }

        /// <summary>
        /// Exactly one ground line style is shown: straight for plane ground, segmented for every
        /// other object type.
        /// </summary>
        public bool SegmentedGroundLineIsVisible
        {
            get
            {
                return !StraightGroundLineIsVisible;
            }
        }

        public bool StraightGroundLineIsVisible
        {
            get
            {
                return inputData.CrossedObjectType == CrossedObjectType.PlaneGround;
            }
        }

        public bool WireCircleIsVisible
        {
            get
            {
                return inputData.CrossedObjectType == CrossedObjectType.PlaneGround;
            }
        }


        /// <summary>
        /// Steps run in order: scales and canvas size first, then the transformer, then everything
        /// that is transformed through it (curves, grid lines); the text box positions and the
        /// change subscription come last.
        /// </summary>
        public RightViewVM(InputData mechInputData, CrossingCalcResult calcResult)
        {
            inputData = mechInputData;
            this.calcResult = calcResult;

            // Canvas units per vertical meter, so vertical and horizontal scales differ and the
            // drawing is stretched.
            var z = 40;

            //ширина рабочей области в координатах Canvas:
            var wa = SpanAreaWidth;

            //масштаб по горизонтали в Canvas:
            var mx = wa / inputData.Span;


            //перепад высот тел в метрах:
            var minZ = Math.Min(inputData.CrossedObject.Z, Math.Min(inputData.Pole1Bottom.Z, inputData.Pole2Bottom.Z));
            // Height range covers pole bottoms, pole tops and the crossed object; conductor points
            // are not included.
            var maxZ = Math.Max(inputData.CrossedObject.Z, Math.Max(inputData.Pole1Top.Z, inputData.Pole2Top.Z));

            //отрезок оси z:
            var ZSegmentMetersMin = Math.Floor(minZ);
            // Rounding outward to whole meters makes the range start and end on grid lines: min
            // 100.4 and max 111.7 give 100 and 112.
            var ZSegmentMetersMax = Math.Ceiling(maxZ);

            // For the 100–112 range this is 12 × 40 = 480, so RVCanvasHeight becomes 480 + 65 + 80
            // = 625.
            SpanAreaHeight = (ZSegmentMetersMax - ZSegmentMetersMin) * z;

            //Canvas Height:
            RVCanvasHeight = SpanAreaHeight + PaddingTop + PaddingBottom;

            //координата Y для оси Z=0 на холсте:
            var zeroZ = RVCanvasHeight - PaddingBottom - (-ZSegmentMetersMin * z);

            // zeroZ is the span area's bottom edge pushed down by min × 40: 545 + 100 × 40 = 4545,
            // so 100 m lifted by 4000 lands back on 545.
            transformer = new PointTransformerRirhtView(mx, z, PaddingLeft, zeroZ);

            //формируем штриховку:
            foreach (var result in calcResult.SagTensionResults)
            {
                // Results whose mode is not listed are skipped and drawn in no list.
                switch (result.Mode)
                {
                    case ClimateConditionsPue.IceIndepended:
                        IceSegments.AddRange(GetSegments(result));
                        break;
                    case ClimateConditionsPue.HalfSafety:
                        T15Segments.AddRange(GetSegments(result));
                        break;
                    case ClimateConditionsPue.MeanAnnual:
                        TaSegments.AddRange(GetSegments(result));
                        break;
                    case ClimateConditionsPue.Min:
                        TminSegments.AddRange(GetSegments(result));
                        break;
                    case ClimateConditionsPue.Max:
                        TmaxSegments.AddRange(GetSegments(result));
                        break;
                    case ClimateConditionsPue.WindIndepended:
                        WindSegments.AddRange(GetSegments(result));
                        break;
                    case ClimateConditionsPue.WindIce:
                        WindIceSegments.AddRange(GetSegments(result));
                        break;
                    default:
                        break;
                }
            }

            // One line per whole meter, bounds included: 100 to 112 gives 13 lines, each labelled
            // with its height.
            ZLinesRV = new List<GridLine>();
            for (int i = (int)ZSegmentMetersMin; i <= ZSegmentMetersMax; i++)
            {
                // Only the canvas Y of height i is needed, so the other coordinates are passed as
                // 0.
                var pos = transformer.Transform(new SimplePoint3D(0, 0, i)).Y;

                // The first point starts 7 units left of PaddingLeft, so the line overhangs the
                // span area on the left.
                var zline = new GridLine(PaddingLeft - 7, pos, PaddingLeft + SpanAreaWidth, pos, i.ToString(), true);
                ZLinesRV.Add(zline);
            }

            // The step is the smallest of 1, 5, 10, 20 or 50 that is at least a tenth of the span,
            // else 100; up to a 500 m span this keeps it to at most 11 vertical lines.
            double frac = inputData.Span / 10;

            int step = 1;
            if (frac <= 1)
            {
                step = 1;
            }
            else if (frac <= 5)
            {
                step = 5;
            }
            else if (frac <= 10)
            {
                step = 10;
            }
            else if (frac <= 20)
            {
                step = 20;
            }
            else if (frac <= 50)
            {
                step = 50;
            }
            else
            {
                step = 100;
            }

            YLinesRV = new List<GridLine>();

            // A 230 m span gives frac 23 and step 50, so lines at 0, 50, 100, 150 and 200; the
            // span end gets a line only when it is a multiple of the step.
            for (int y = 0; y <= inputData.Span; y += step)
            {
                var pos = transformer.Transform(new SimplePoint3D(0, y, 0)).X;

                var yPos = SpanAreaHeight + PaddingTop;

                // Each vertical line runs from 7 units below the span area's bottom up to
                // PaddingTop.
                var yLine = new GridLine(pos, yPos + 7, pos, PaddingTop, y.ToString(), false);
                YLinesRV.Add(yLine);
            }

            // X is PaddingLeft plus half the object's scaled distance, minus 17: span 200 and
            // distance 80 give scale 1.5 and 95 + 60 − 17 = 138.
            DistToObjectTxtBoxPos = new SimplePoint2D(PaddingLeft + inputData.DistanceToObject * mx / 2 - 17, SpanAreaHeight + PaddingTop + 25);
            // X is the middle of the span area minus 17 (95 + 150 − 17 = 228), placed 25 units
            // below the distance box.
            SpanTxtBoxPos = new SimplePoint2D(PaddingLeft + SpanAreaWidth / 2 - 17, SpanAreaHeight + PaddingTop + 50);

            // The handler captures this instance, so every later property change on inputData
            // reaches UpdateDependentProperties.
            inputData.PropertyChanged += (s, e) => { UpdateDependentProperties(e.PropertyName); };



        }


        /// <summary>
        /// Consecutive coordinate pairs become segments, so n points give n − 1 segments, and zero
        /// or one point gives an empty list; every segment carries the same tooltip text.
        /// </summary>
        private List<LineSegment> GetSegments(SagTensionCalcResult result)
        {
            var ret = new List<LineSegment>();
            var comment = GetComment(result);
            for (int i = 0; i < result.Coordinates.Count - 1; i++)
            {
                var prev = transformer.Transform(result.Coordinates[i]);
                var next = transformer.Transform(result.Coordinates[i + 1]);

                ret.Add(new LineSegment(prev.X, prev.Y, next.X, next.Y, comment));
            }
            return ret;
        }


        /// <summary>
        /// Builds the multi-line tooltip: conductor and feeder, mode name, then H and both end
        /// tensions in kilonewtons and kilograms-force.
        /// </summary>
        private string GetComment(SagTensionCalcResult result)
        {
            // Percent excess of an end tension over H: H 10000 and TensionLeft 10250 give 2.5,
            // printed as "+2.5" by the signed format, or "0" when equal.
            var percentLeft = (result.TensionLeft - result.H) / result.H * 100;
            var percentRight = (result.TensionRight - result.H) / result.H * 100;
            // Falls back to the enum member's name when the mode has no entry in the name
            // dictionary.
            if (!Dictionaries.StateNames.TryGetValue(result.Mode, out string mode))
            {
                mode = result.Mode.ToString();
            }

            // Newtons are divided by 1000 for kilonewtons (N format) and by g for kilograms-force
            // with one decimal: H 10000 gives 10.00 and about 1019.7.
            return
                $"{result.ConductorName} (фидер {result.ConductorFeederNumber})" +
                $"\nРежим: {mode}" +
                $"\n" +
                $"{string.Format("H = {0:N} кH = {1:N1} кгс - тяжение в нижней точке\n", result.H / 1000, result.H / g)}" +
                $"{string.Format("Tлев. = {0:N} кH = {1:N1} кгс ({2:+0.#;-0.#;0}%) - тяжение в точке крепления на левой опоре\n", result.TensionLeft / 1000, result.TensionLeft / g, percentLeft)}" +
                $"{string.Format("Tпр. = {0:N} кH = {1:N1} кгс ({2:+0.#;-0.#;0}%) - тяжение в точке крепления на правой опоре", result.TensionRight / 1000, result.TensionRight / g, percentRight)}";
        }

        private void UpdateDependentProperties(string propertyName)
        {
            // Only CrossedObjectType triggers notifications, for the ground line and circle flags
            // and for the conductor point, clearance and its label; every other property name is
            // ignored.
            switch (propertyName)
            {
                case nameof(InputData.CrossedObjectType):
                    OnPropertyChanged(nameof(StraightGroundLineIsVisible));
                    OnPropertyChanged(nameof(SegmentedGroundLineIsVisible));
                    OnPropertyChanged(nameof(WireCircleIsVisible));
                    OnPropertyChanged(nameof(PointOnConductor));
                    OnPropertyChanged(nameof(PointOnConductorCircle));
                    OnPropertyChanged(nameof(Clearance));
                    OnPropertyChanged(nameof(ClearanceLabelPos));
                    break;
                default:
                    break;
            }
        }
    }

}
