/*
 * Holds the settings of one calculation variant as an XML-serializable, bindable object: chosen
 * pole and depth, climate, terrain types, collections of conductors, branches and fittings, and
 * options for sag and span tables. Each setter stores its value and raises a change notice under
 * the property's name. Clone builds a copy with its own climate object and its own collections,
 * and the copied conductors and branches are separate objects from the originals. The indexer
 * implements IDataErrorInfo and checks only the three numeric span options.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml.Serialization;
using QuaraVel.Resources;

namespace QuaraVel.Core.Entities.Mech
{
    /// <summary>
    /// XmlRoot names the root element CalculationViewModel, and the XmlElement and XmlArray
    /// attributes rename several properties in the XML (IntermediatePole is written as
    /// SelectedPole, Conductors as SavedConductors); changing these names changes the file layout,
    /// and files saved under the old names would no longer fill those properties.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "CalculationViewModel")]
    public class Calculation : BaseNotifyPropertyChanged, ICloneable, IDataErrorInfo
    {
        private string intermediatePole;

        private double intermediatePoleDepth;

        private LineEnvironment climat;

        private string typeOfTerrain;

        private string typeOfTerrainByWind;

        private ObservableCollection<ConductorMechViewModel> conductors;

        private ObservableCollection<ConductorMechViewModel> branches;

        private ObservableCollection<Fitting> fittings;

        /// <summary>
        /// These flags choose which outputs the calculation produces; nothing in this class reads
        /// them.
        /// </summary>
        private bool opts_CalculateSagsTable;

        private bool opts_CalculateClearanceSpan;

        private bool opts_CalculateWindSpan;

        private bool opts_CalculateSpansTable;

        private bool opts_UseAverageSpan;

        private bool opts_WriteSags;

        private string opts_RealSpans;

        /// <summary>
        /// Span range options: the indexer lets the start be zero but requires the end and the step
        /// to be above zero.
        /// </summary>
        private double opts_StartSpan;

        private double opts_Step;

        private double opts_EndSpan;

        /// <summary>
        /// Номер опоры индивидуально
        /// </summary>
        [XmlElement(ElementName = "SelectedPole")]
        public string IntermediatePole
        {
            get
            {
                return this.intermediatePole;
            }

            set
            {
                this.intermediatePole = value;
                this.OnPropertyChanged("IntermediatePole");
            }
        }

        /// <summary>
        /// Глубина в земле индивидуальная
        /// </summary>
        [XmlElement(ElementName = "SelectedDepth")]
        public double IntermediatePoleDepth
        {
            get
            {
                return this.intermediatePoleDepth;
            }

            set
            {
                this.intermediatePoleDepth = value;
                this.OnPropertyChanged("IntermediatePoleDepth");
            }
        }

        /// <summary>
        /// Климатические условия Варианта
        /// </summary>
        public LineEnvironment Climat
        {
            get
            {
                return this.climat;
            }

            set
            {
                this.climat = value;
                this.OnPropertyChanged("Climat");
            }
        }

        /// <summary>
        /// Тип местности Варианта
        /// </summary>
        [XmlElement(ElementName = "SelectedTypeOfTerrain")]
        public string TypeOfTerrain
        {
            get
            {
                return this.typeOfTerrain;
            }

            set
            {
                this.typeOfTerrain = value;
                this.OnPropertyChanged("TypeOfTerrain");
            }
        }

        /// <summary>
        /// Тип местности по ветру Варианта
        /// </summary>
        [XmlElement(ElementName = "SelectedTypeOfTerrainByWind")]
        public string TypeOfTerrainByWind
        {
            get
            {
                return this.typeOfTerrainByWind;
            }

            set
            {
                this.typeOfTerrainByWind = value;
                this.OnPropertyChanged("TypeOfTerrainByWind");
            }
        }

        /// <summary>
        /// Коллекция проводов
        /// </summary>
        [XmlArray(ElementName = "SavedConductors")]
        public ObservableCollection<ConductorMechViewModel> Conductors
        {
            get
            {
                // The setter swaps the whole collection and raises a notice, so views bound to the
                // old instance get a chance to rebind; edits to items inside the collection raise
                // nothing from this class.
                return this.conductors;
            }

            set
            {
                this.conductors = value;
                this.OnPropertyChanged("Conductors");
            }
        }

        /// <summary>
        /// Коллекция ответвлений
        /// </summary>
        public ObservableCollection<ConductorMechViewModel> Branches
        {
            get
            {
                return this.branches;
            }

            set
            {
                this.branches = value;
                this.OnPropertyChanged("Branches");
            }
        }

        /// <summary>
        /// Коллекция арматуры
        /// </summary>
        public ObservableCollection<Fitting> Fittings
        {
            get
            {
                return this.fittings;
            }

            set
            {
                this.fittings = value;
                this.OnPropertyChanged("Fittings");
            }
        }

        /// <summary>
        /// Параметр расчета
        /// </summary>
        public bool Opts_CalculateSagsTable
        {
            get { return this.opts_CalculateSagsTable; }
            set
            {
                this.opts_CalculateSagsTable = value;
                this.OnPropertyChanged("Opts_CalculateSagsTable");
            }
        }

        /// <summary>
        /// Параметр расчета
        /// </summary>
        public bool Opts_CalculateClearanceSpan
        {
            get { return this.opts_CalculateClearanceSpan; }
            set
            {
                this.opts_CalculateClearanceSpan = value;
                this.OnPropertyChanged("Opts_CalculateClearanceSpan");
            }
        }

        /// <summary>
        /// Параметр расчета
        /// </summary>
        public bool Opts_CalculateWindSpan
        {
            get { return this.opts_CalculateWindSpan; }
            set
            {
                this.opts_CalculateWindSpan = value;
                this.OnPropertyChanged("Opts_CalculateWindSpan");
            }
        }

        /// <summary>
        /// Параметр расчета
        /// </summary>
        public bool Opts_CalculateSpansTable
        {
            get { return this.opts_CalculateSpansTable; }
            set
            {
                this.opts_CalculateSpansTable = value;
                this.OnPropertyChanged("Opts_CalculateSpansTable");
            }
        }

        /// <summary>
        /// Параметр расчета
        /// </summary>
        public bool Opts_UseAverageSpan
        {
            get { return this.opts_UseAverageSpan; }
            set
            {
                this.opts_UseAverageSpan = value;
                this.OnPropertyChanged("Opts_UseAverageSpan");
            }
        }

        /// <summary>
        /// Параметр расчета
        /// </summary>
        public bool Opts_WriteSags
        {
            get { return this.opts_WriteSags; }
            set
            {
                this.opts_WriteSags = value;
                this.OnPropertyChanged("Opts_WriteSags");
            }
        }

        /// <summary>
        /// Параметр расчета
        /// </summary>
        public string Opts_RealSpans
        {
            get { return this.opts_RealSpans; }
            set
            {
                this.opts_RealSpans = value;
                this.OnPropertyChanged("Opts_RealSpans");
            }
        }

        /// <summary>
        /// Параметр расчета
        /// </summary>
        public double Opts_StartSpan
        {
            get
            {
                return this.opts_StartSpan;
            }

            set
            {
                this.opts_StartSpan = value;
                this.OnPropertyChanged("Opts_StartSpan");
            }
        }

        /// <summary>
        /// Параметр расчета
        /// </summary>
        public double Opts_Step
        {
            get
            {
                return this.opts_Step;
            }

            set
            {
                this.opts_Step = value;
                this.OnPropertyChanged("Opts_Step");
            }
        }

        /// <summary>
        /// Параметр расчета
        /// </summary>
        public double Opts_EndSpan
        {
            get
            {
                return this.opts_EndSpan;
            }

            set
            {
                this.opts_EndSpan = value;
                this.OnPropertyChanged("Opts_EndSpan");
            }
        }

        /// <summary>
        /// Клонирование
        /// </summary>
        public object Clone()
        {
            // MemberwiseClone copies every field but leaves references shared with the source; the
            // steps below give the clone its own climate object and its own collections. String
            // fields stay shared, which is harmless because strings cannot change.
            Calculation clone = this.MemberwiseClone() as Calculation;

            // This goes through the Climat setter, so the clone raises a notification; if Climat
            // is null, the call throws NullReferenceException.
            clone.Climat = (LineEnvironment)this.Climat.Clone();

            // The new collection is written to the field directly and raises no notification,
            // unlike Fittings below, which goes through its setter. Each conductor is copied with
            // its own Clone, so changing a copied conductor leaves the source's conductor
            // untouched. A null Conductors throws in the loop.
            clone.conductors = new ObservableCollection<ConductorMechViewModel>();
            foreach (var conductor in this.Conductors)
            {
                clone.conductors.Add((ConductorMechViewModel)conductor.Clone());
            }

            // Branches are copied the same way as conductors, and a null Branches likewise throws.
            clone.branches = new ObservableCollection<ConductorMechViewModel>();
            foreach (var branch in this.Branches)
            {
                clone.branches.Add((ConductorMechViewModel)branch.Clone());
            }

            // The new collection goes through the Fittings setter and raises a notification; each
            // item is copied with Fitting.Clone.
            clone.Fittings = new ObservableCollection<Fitting>();
            foreach (var fitting in this.Fittings)
            {
                clone.Fittings.Add((Fitting)fitting.Clone());
            }

            return clone;
        }

        /// <summary>
        /// Проверка параметров расчета
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                // Returns an error message for the named property, or an empty string when its
                // value is valid. Names not listed here, including the other options and
                // collections, always pass.
                switch (columnName)
                {
                    case "Opts_StartSpan":
                        // Start may be zero, so 0 passes while -1 fails; end and step below must
                        // be strictly positive, so 0 fails for both.
                        if (this.Opts_StartSpan < 0)
                        {
                            return Res_Strings.valueMustBePositive2;
                        }

                        break;
                    case "Opts_EndSpan":
                        // Each check looks at one value alone, so a start of 50 with an end of 20
                        // passes both checks.
                        if (this.Opts_EndSpan <= 0.0)
                        {
                            return Res_Strings.valueMustBePositive2;
                        }

                        break;
                    case "Opts_Step":
                        if (this.Opts_Step <= 0.0)
                        {
                            return Res_Strings.valueMustBePositive2;
                        }

                        break;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// IDataErrorInfo's whole-object error; null reports no object-level error, so only the
        /// per-property checks in the indexer show up in bound views.
        /// </summary>
        public string Error => null;
    }
}
