/*
 * Holds the settings for one pole-placement variant along a route: span numbering (prefix, start
 * number, postfix), the pole types chosen for intermediate, angular intermediate, angular anchor,
 * anchor and dead-end positions, span-length limits, angle thresholds and dimension drawing. Every
 * setter raises its own change notification, and all but PrefereIntegerSpans also raise
 * "CrossValidationHasErrors" so a bound view re-reads it. Reading that property runs
 * CrossValidation, which stores its text in CrossValidationErrorText. Single-field checks come
 * through the IDataErrorInfo indexer, while CrossValidation checks relations between fields and
 * whether the chosen pole names were found.
 */
using System;
using System.Text;
using QuaraVel.Resources;
using System.ComponentModel;
using System.Xml.Serialization;

namespace QuaraVel.Core.Entities
{
    /// <summary>
    /// Вариант структуры пролёта, на основании типов опор.
    /// </summary>
    public class PlacementVariant : BaseNotifyPropertyChanged, IDataErrorInfo
    {
        #region Properties

        #region Main

        private String name;
        /// <summary>
        /// Имя варианта пролёта.
        /// </summary>
        public String Name 
        { 
            get
            { return name; }
            set
            {                
                name = value;
                OnPropertyChanged("Name");
                // Raising CrossValidationHasErrors after the change makes a bound view read that
                // getter again, which reruns CrossValidation and refreshes
                // CrossValidationErrorText; the other setters follow the same pattern.
                OnPropertyChanged("CrossValidationHasErrors");
            }
        }

        private string prefix;
        /// <summary>
        /// Префикс для номера пролёта.
        /// </summary>
        public string Prefix
        {
            get { return prefix; }
            set { prefix = value;
                  OnPropertyChanged("Prefix");
            OnPropertyChanged("CrossValidationHasErrors");
            }
        }

        private int number;
        /// <summary>
        /// Начальный номер пролёта.
        /// </summary>
        public int Number
        {
            get { return number; }
            set { number = value; OnPropertyChanged("Number");
            OnPropertyChanged("CrossValidationHasErrors");
            }
        }

        private string postfix;
        /// <summary>
        /// Постфикс для номера пролёта.
        /// </summary>
        public string Postfix
        {
            get { return postfix; }
            set { postfix = value; OnPropertyChanged("Postfix");
            OnPropertyChanged("CrossValidationHasErrors");
            }
        }

        private bool limitSegmentLength;
        /// <summary>
        /// Разбивать один пролёт на отдельные сегменты через опоры, если пролёт больше определенной
        /// </summary>
        public bool LimitSegmentLength
        {
            get { return limitSegmentLength; }
            set
            {
                limitSegmentLength = value;
                OnPropertyChanged("LimitSegmentLength");
                OnPropertyChanged("CrossValidationHasErrors");
            }
        }

        private bool vertexIsAnchorPole;
        /// <summary>
        /// Опора является анкерной, если в ней меняется направление пролёта.
        /// </summary>
        public bool VertexIsAnchorPole
        {
            get { return vertexIsAnchorPole; }
            set
            {
                vertexIsAnchorPole = value;
                OnPropertyChanged("VertexIsAnchorPole");
                OnPropertyChanged("CrossValidationHasErrors");
            }
        }
        
        /// <summary>
        /// The indexer rejects zero or negative values here; the constructor sets 500, which
        /// passes.
        /// </summary>
        private double maxSegmentLength;
        /// <summary>
        /// Максимальная длина сегмента.
        /// </summary>
        public double MaxSegmentLength
        {
            get { return maxSegmentLength; }
            set
            {
                maxSegmentLength = value;
                OnPropertyChanged("MaxSegmentLength");
                OnPropertyChanged("CrossValidationHasErrors");
            }
        }
        /// <summary>
        /// Not set by the constructor, so it starts at 0 and the indexer reports it as not positive
        /// until a value is entered; the same holds for MaxSpanAngularInt and MaxSpanAnc.
        /// </summary>
        private double maxSpanInt;
        /// <summary>
        /// Макс. длина пролёта для промежуточных опор.
        /// </summary>
        public double MaxSpanInt
        {
            get { return maxSpanInt; }
            set
            {
                maxSpanInt = value;
                OnPropertyChanged("MaxSpanInt");                
                // The two other span limits are re-notified as well, so bindings on them refresh
                // together with this one, since CrossValidation compares all three limits.
                OnPropertyChanged("MaxSpanAngularInt");
                OnPropertyChanged("MaxSpanAnc");
                OnPropertyChanged("CrossValidationHasErrors");
            }
        }

        private double maxSpanAngularInt;
        /// <summary>
        /// Макс. длина пролёта для угловых промежуточных опор.
        /// </summary>
        public double MaxSpanAngularInt
        {
            get { return maxSpanAngularInt; }
            set
            {
                maxSpanAngularInt = value;
                OnPropertyChanged("MaxSpanAngularInt");
                OnPropertyChanged("CrossValidationHasErrors");
            }
        }

        private double maxSpanAnc;
        /// <summary>
        /// Макс. длина пролёта для анкерных опор.
        /// </summary>
        public double MaxSpanAnc
        {
            get { return maxSpanAnc; }
            set
            {
                maxSpanAnc = value;
                OnPropertyChanged("MaxSpanAnc");
                OnPropertyChanged("CrossValidationHasErrors");
            }
        }

        /// <summary>
        /// None of the SelectedPole properties is set by the constructor, so each stays null until
        /// assigned; CrossValidation reads NameIsNotFound on them.
        /// </summary>
        private SelectedPole intermediatePole;
        /// <summary>
        /// Промежуточная опора.
        /// </summary>
        public SelectedPole IntermediatePole
        {
            get { return intermediatePole; }
            set
            {
                intermediatePole = value;
                OnPropertyChanged("IntermediatePole");
                OnPropertyChanged("CrossValidationHasErrors");
            }
        }


        /// <summary>
        /// Минимальный угол для УО.
        /// </summary>
        [XmlIgnore]
        public double MinAngularIntermediateAngle
        {
            // Derived from MaxIntermediateAngle as the next whole degree above it, e.g. 0 gives 1
            // and 12.5 gives 13; the MaxIntermediateAngle setter raises a change notification for
            // this property.
            get { return Math.Floor(MaxIntermediateAngle) + 1; }
        }

        /// <summary>
        /// Минимальный угол для АО.
        /// </summary>
        [XmlIgnore]
        public double MinAngularAnchorAngle
        {
            // Same rule applied to MaxAngularIntermediateAngle: the default 30 gives 31, and 30.4
            // also gives 31; refreshed by the MaxAngularIntermediateAngle setter.
            get { return Math.Floor(MaxAngularIntermediateAngle) + 1.0; }
        }
              

        private SelectedPole angularIntermediatePole;
        /// <summary>
        /// Промежуточная опора по углу.
        /// </summary>
        public SelectedPole AngularIntermediatePole
        {
            get { return angularIntermediatePole; }
            set
            { 
                angularIntermediatePole = value; 
                OnPropertyChanged("AngularIntermediatePole");
            OnPropertyChanged("CrossValidationHasErrors");
            }
        }

        private SelectedPole angularAnchorPole;
        /// <summary>
        /// Анкерная опора по углу.
        /// </summary>
        public SelectedPole AngularAnchorPole
        {
            get { return angularAnchorPole; }
            set { angularAnchorPole = value; OnPropertyChanged("AngularAnchorPole");
            OnPropertyChanged("CrossValidationHasErrors");
            }
        }

        private SelectedPole anchorPole;
        /// <summary>
        /// Анкерная опора.
        /// </summary>
        public SelectedPole AnchorPole
        {
            get { return anchorPole; }
            set { anchorPole = value; OnPropertyChanged("AnchorPole");
            OnPropertyChanged("CrossValidationHasErrors");
            }
        }

        private SelectedPole deadEndPole;
        /// <summary>
        /// Опора для концевой опоры.
        /// </summary>
        public SelectedPole DeadEndPole
        {
            get { return deadEndPole; }
            set { deadEndPole = value; OnPropertyChanged("DeadEndPole");
            OnPropertyChanged("CrossValidationHasErrors");
            }
        }

        private double maxIntermediateAngle;
        /// <summary>
        /// Макс. угол для промежуточной опоры.
        /// </summary>
        public double MaxIntermediateAngle
        {
            get { return maxIntermediateAngle; }
            set 
            {
                maxIntermediateAngle = value;
                OnPropertyChanged("MaxIntermediateAngle");
                // MinAngularIntermediateAngle is computed from this value, so its binding must be
                // told to re-read it.
                OnPropertyChanged("MinAngularIntermediateAngle");
                OnPropertyChanged("CrossValidationHasErrors");
            }
        }
        /// <summary>
        /// Мин. угол для промежуточной опоры.
        /// </summary>
        [XmlIgnore]
        public double MinIntermediateAngle { get { return 0; } }

        private double maxAngularIntermediateAngle;
        /// <summary>
        /// Макс. угол для угловой промежуточной опоры.
        /// </summary>
        public double MaxAngularIntermediateAngle
        {
            get { return maxAngularIntermediateAngle; }
            set
            { 
                maxAngularIntermediateAngle = value;
                OnPropertyChanged("MaxAngularIntermediateAngle");
                // MinAngularAnchorAngle is computed from this value, so its binding must be told
                // to re-read it.
                OnPropertyChanged("MinAngularAnchorAngle");
                OnPropertyChanged("CrossValidationHasErrors");
            }
        }

        private double maxAngularAnchorAngle;
        /// <summary>
        /// Макс. угол для угловой опоры.
        /// </summary>
        public double MaxAngularAnchorAngle
        {
            get { return maxAngularAnchorAngle; }
            set
            { 
                maxAngularAnchorAngle = value;
                OnPropertyChanged("MaxAngularAnchorAngle");
                OnPropertyChanged("CrossValidationHasErrors");
            }
        }
        
        private bool placeStartPole;
        /// <summary>
        /// true, если в начале трасссы нужно поставить концевую опору.
        /// </summary>
        public bool PlaceStartPole
        {
            get { return placeStartPole; }
            set 
            { 
                placeStartPole = value;
                OnPropertyChanged("PlaceStartPole");
                // DeadEndIsEnabled is PlaceStartPole OR PlaceEndPole, so both flag setters notify
                // it; it also decides whether CrossValidation checks DeadEndPole.
                OnPropertyChanged("DeadEndIsEnabled");
                OnPropertyChanged("CrossValidationHasErrors");
            }
        }

        private bool placeEndPole;
        /// <summary>
        /// true, если в конце трасссы нужно поставить концевую опору.
        /// </summary>
        public bool PlaceEndPole
        {
            get { return placeEndPole; }
            set
            {
                placeEndPole = value; 
                OnPropertyChanged("PlaceEndPole");
                OnPropertyChanged("DeadEndIsEnabled");
                OnPropertyChanged("CrossValidationHasErrors");
            }
        }
       
        private bool drawDimensions;
        /// <summary>
        /// true, если нужно рисовать размерные линии вокруг опор.
        /// </summary>
        public bool DrawDimensions
        {
            get { return drawDimensions; }
            set 
            { 
                drawDimensions = value;
                OnPropertyChanged("DrawDimensions");
                OnPropertyChanged("CrossValidationHasErrors");
            }
        }

        private double dimLineDistance;
        /// <summary>
        /// Расстояние между строкой размера и объектами.
        /// </summary>
        public double DimLineDistance
        {
            get { return dimLineDistance; }
            set 
            { 
                dimLineDistance = value;
                OnPropertyChanged("DimLineDistance");
                OnPropertyChanged("CrossValidationHasErrors");
            }
        }

        /// <summary>
        /// Концевая опора доступна.
        /// </summary>
        [XmlIgnore]
        public bool DeadEndIsEnabled { get { return PlaceStartPole || PlaceEndPole; } }
        #endregion

        #region AdditionyPole
        /// <summary>
        /// Not part of any validation, so its setter does not raise CrossValidationHasErrors.
        /// </summary>
        private bool prefereIntegerSpans;
        /// <summary>
        /// Предпочитать целые длины пролётов тем, между которыми можно вставить опору.
        /// </summary>
        public bool PrefereIntegerSpans
        {
            get
            {
                return prefereIntegerSpans;
            }
            set 
            { 
                prefereIntegerSpans = value;
                OnPropertyChanged("PrefereIntegerSpans");
            }
        }
        #endregion

        #endregion Properties


        /// <summary>
        /// Defaults give angles 0 &lt; 30 &lt; 90, which satisfy the ordering in CrossValidation;
        /// span limits stay 0 and the pole properties stay null until assigned.
        /// </summary>
        public PlacementVariant()
        {
            Prefix = String.Empty;
            Number = 1;
            Postfix = String.Empty;
            LimitSegmentLength = false;
            VertexIsAnchorPole = true;
            MaxSegmentLength = 500;
            MaxIntermediateAngle = 0;
            MaxAngularIntermediateAngle = 30;
            MaxAngularAnchorAngle = 90;
            PlaceStartPole = true;
            PlaceEndPole = true;
            DrawDimensions = true;
            DimLineDistance = 0;
            PrefereIntegerSpans = true;
            // Raised once more after all defaults are in place, so a listener sees the state that
            // follows the full initialization.
            OnPropertyChanged("CrossValidationHasErrors");
        }
        /// <summary>
        /// IDataErrorInfo per-property check: returns a localized message for an invalid value, and
        /// an empty string for a valid value or for any property name not listed.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    // All four span limits share one rule, a value greater than zero; e.g. 0 or -5
                    // returns ap_SpanMustBePositive.
                    case "MaxSegmentLength":
                        if (MaxSegmentLength <= 0)
                            return Res_Strings.ap_SpanMustBePositive;
                        break;
                    case "MaxSpanInt":
                        if (MaxSpanInt <= 0)
                            return Res_Strings.ap_SpanMustBePositive;
                        break;
                    case "MaxSpanAngularInt":
                        if (MaxSpanAngularInt <= 0)
                            return Res_Strings.ap_SpanMustBePositive;
                        break;
                    case "MaxSpanAnc":
                        if (MaxSpanAnc <= 0)
                            return Res_Strings.ap_SpanMustBePositive;
                        break;
                    case "MaxIntermediateAngle":
                        // Zero is allowed here, matching the constructor default of 0, while the
                        // two other angle limits must be strictly positive.
                        if (MaxIntermediateAngle < 0)
                            return Res_Strings.valueMustBePositive2;
                        break;
                    case "MaxAngularIntermediateAngle":
                        if (MaxAngularIntermediateAngle <= 0)
                            return Res_Strings.valueMustBePositive2;
                        break;
                    case "MaxAngularAnchorAngle":
                        if (MaxAngularAnchorAngle <= 0)
                            return Res_Strings.valueMustBePositive2;
                        // Accepted range is (0, 90]: the default 90 passes, 90.5 returns
                        // ap_AngAncAngleError and 0 returns valueMustBePositive2.
                        if (MaxAngularAnchorAngle> 90)
                            return Res_Strings.ap_AngAncAngleError;
                        break;
                    default:
                        break;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// No object-level message comes from here; relations between fields are reported through
        /// CrossValidationHasErrors and CrossValidationErrorText.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        /// <summary>
        /// Cross-проверка объекта на наличие ошибок.
        /// </summary>
        [XmlIgnore]
        public bool CrossValidationHasErrors
        {
            get
            {
                // Each read recomputes the check and writes CrossValidationErrorText, which raises
                // that property's change notification as a side effect; text that is empty or
                // whitespace means no errors.
                this.CrossValidationErrorText = CrossValidation();
                return !String.IsNullOrWhiteSpace(CrossValidationErrorText);
            }
        }
        private string crossValidationErrorText;
        [XmlIgnore]
        public string CrossValidationErrorText
        {
            get { return crossValidationErrorText; }
            // Written only by the CrossValidationHasErrors getter.
            private set { crossValidationErrorText = value;
            OnPropertyChanged("CrossValidationErrorText");
            }
        }
        /// <summary>
        /// Builds one message line per failed rule. It expects IntermediatePole,
        /// AngularIntermediatePole, AngularAnchorPole and AnchorPole to be assigned, and
        /// DeadEndPole too when DeadEndIsEnabled, since it reads NameIsNotFound on each.
        /// </summary>
        private string CrossValidation()
        {
            StringBuilder errorMessages = new StringBuilder();
            // A pole whose name is flagged as not found adds a line with that pole's Name inserted
            // into err_UnknownDwgobject.
            if (IntermediatePole.NameIsNotFound)
                errorMessages.AppendLine(String.Format(Res_Strings.err_UnknownDwgobject, IntermediatePole.Name));
            if (AngularIntermediatePole.NameIsNotFound)
                errorMessages.AppendLine(String.Format(Res_Strings.err_UnknownDwgobject, AngularIntermediatePole.Name));
            if (AngularAnchorPole.NameIsNotFound)
                errorMessages.AppendLine(String.Format(Res_Strings.err_UnknownDwgobject, AngularAnchorPole.Name));
            if (AnchorPole.NameIsNotFound)
                errorMessages.AppendLine(String.Format(Res_Strings.err_UnknownDwgobject, AnchorPole.Name));
            // The dead-end pole matters only when a start or end pole is placed, so it is checked
            // only in that case.
            if (DeadEndIsEnabled && DeadEndPole.NameIsNotFound)
                errorMessages.AppendLine(String.Format(Res_Strings.err_UnknownDwgobject, DeadEndPole.Name));
            // MaxSpanInt must be at least as large as both other limits, and ties are allowed: Int
            // 50 with Anc 60 fails, Int 60 with Anc 60 and AngularInt 40 passes.
            if(MaxSpanInt < MaxSpanAnc || MaxSpanInt < MaxSpanAngularInt)
                errorMessages.AppendLine(Res_Strings.ap_IntSpanIsNotTheBiggest);
            // Angle limits must rise strictly: MaxIntermediateAngle < MaxAngularIntermediateAngle
            // < MaxAngularAnchorAngle. The defaults 0, 30, 90 pass; 30, 30, 90 fails.
            if (MaxIntermediateAngle >= MaxAngularIntermediateAngle || MaxAngularIntermediateAngle >= MaxAngularAnchorAngle)
                errorMessages.AppendLine(Res_Strings.ap_AngleError);
            // AppendLine ends every message with a newline, so trimming removes the final one: no
            // failures give an empty string, and several failures come back joined by line breaks.
            return errorMessages.ToString().TrimEnd('\r', '\n');
        }
    }
}
