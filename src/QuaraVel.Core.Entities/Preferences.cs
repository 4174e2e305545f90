using System;
using System.Globalization;
using QuaraVel.Resources;
using System.ComponentModel;
using System.Xml.Serialization;
using System.IO;
using QuaraVel.Core.Entities;

namespace QuaraVel.Core.Entities
{
    /// <summary>
    /// Настройки.
    /// </summary>
    [XmlRoot("Preferences")]
    public class Preferences : BaseNotifyPropertyChanged, IDataErrorInfo, ICloneable
    {   
        #region Regional
        /// <summary>
        /// CultureName is stored in the XML; the derived Culture is not.
        /// </summary>
        private string cultureName;
        public string CultureName
        {
            get { return cultureName; }
            set { cultureName = value; OnPropertyChanged("CultureName"); }
        }
        #endregion Regional

        #region Common

        #region ListOfBlocks
        /// <summary>
        /// Путь к стандартному файлу с блоками.
        /// </summary>
        [XmlIgnore]
        public string BlocksFilePath { get; internal set; }
        
        /// <summary>
        /// BlocksFilePath is not written to XML and only this assembly can set it; this alternate
        /// path is stored.
        /// </summary>
        private string altBlocksFile;
        /// <summary>
        /// Альтернативный файл с блоками.
        /// </summary>
        public string AltBlocksFile
        {
            get { return altBlocksFile; }
            set
            {
                altBlocksFile = value; OnPropertyChanged("AltBlocksFile");
                OnPropertyChanged("BlocksFilePath");
            }
        }

        bool useAltBlocksFile;
        /// <summary>
        /// Использовать альтернативный файл с блоками.
        /// </summary>
        public bool UseAltBlocksFile
        {
            get { return useAltBlocksFile; }
            set { useAltBlocksFile = value; OnPropertyChanged("UseAltBlocksFile");
            // The effective file path and the alternate path's validation both depend on this
            // flag, so both are announced again.
            OnPropertyChanged("BlocksFilePath");
            OnPropertyChanged("AltBlocksFile");
            }
        }
        #endregion

        #region UserDB        
        /// <summary>
        /// Путь к стандартному файлу с БД пользователя.
        /// </summary>
        [XmlIgnore]
        public string UserDBFile { get; internal set; }

        private string altUserDBFile;
        /// <summary>
        /// Альтернативный файл с БД пользователя.
        /// </summary>
        public string AltUserDBFile
        {
            get { return altUserDBFile; }
            set
            {
                altUserDBFile = value;
                OnPropertyChanged("AltUserDBFile");
            OnPropertyChanged("UserDBFile");
            }
        }

        bool useAltUserDBFile;
        /// <summary>
        /// Использовать альтернативный файл с БД пользователя.
        /// </summary>
        public bool UseAltUserDBFile
        {
            get { return useAltUserDBFile; }
            set { useAltUserDBFile = value; OnPropertyChanged("UseAltUserDBFile");
            // As with the blocks file, the effective path and the AltUserDBFile check depend on
            // this flag.
            OnPropertyChanged("UserDBFile");
            OnPropertyChanged("AltUserDBFile");
            }
        }

        #endregion UserDB
                
        /// <summary>
        /// Auto-properties like this one raise no change notification when set.
        /// </summary>
        public bool WriteConductorLengthComments { get; set; } = true;  
                
        /// <summary>
        /// Дополнительный процент для спецификации.
        /// </summary>
        public double AdditionalPercent { get; set; }
        
        /// <summary>
        /// ID пользователя для данного компьютера.
        /// </summary>
        public string UserID { get; set; }

        public string Email { get; set; }

        public string ServerFileName { get; set; }


        private string location;
        /// <summary>
        /// Текущий регион.
        /// </summary>
        public string Location
        {
            get { return location; }
            set { location = value; OnPropertyChanged("Location"); }
        }

        /// <summary>
        /// Использовать единицы из DWG.
        /// </summary>
        public bool UseDWGUnits { get; set; }

        /// <summary>
        /// Округлять до сотых у кабеля от линейки.
        /// </summary>
        public int RoundingMode { get; set; }
        /// <summary>
        /// Округлять до десятых у осн. проводника.
        /// </summary>
        public int ConductorRoundingMode { get; set; }
        /// <summary>
        /// Округлять до десятых длину кабеля в ведомости.
        /// </summary>
        public int ReportRoundingMode { get; set; }
        /// <summary>
        /// Rounding of the span lengths on the line scheme, as ConductorRoundingMode.
        /// </summary>
        public int SchemeSpanRoundingMode { get; set; }
        public bool SchemePrintSpanLengths { get; set; }
        public bool SchemePrintPoleNames { get; set; }
        public bool LoggerIsOn { get; set; }
        public bool IsDarkTheme { get; set; }
        public bool SplitDigging { get; set; }
        /// <summary>
        /// Выводить комментарии в комментарии в спецификации.
        /// </summary>
        
        private bool writeCommentsToBOM = true;
        public bool WriteCommentsToBOM
        {
            get { return writeCommentsToBOM; }
            set { writeCommentsToBOM = value; OnPropertyChanged("WriteCommentsToBOM"); }
        }
        /// <summary>
        /// Координаты опор выводить с с координатой Z.
        /// </summary>
        public bool CoordsPrintZ { get; set; }
        /// <summary>
        /// Координаты опор выводить с с координатой UCS.
        /// </summary>
        public bool CoordsUseUCS { get; set; } = true;
        /// <summary>
        /// Округлять до указанного количества знаков после запятой, указывается только для одного из округлений (либо до целых,
        /// либо до указанного числа мест).
        /// </summary>
        public int CoordsNumberOfDecimalPlaces { get; set; } = 2;
        /// <summary>
        /// Текущая локализация.
        /// </summary>
        [XmlIgnore]
        public System.Globalization.CultureInfo Culture
        {
            // A new CultureInfo is built on every read. CultureName must hold a valid culture
            // name, since a null or unknown name makes the constructor throw.
            get { return new CultureInfo(CultureName); }
        }

        /// <summary>
        /// Сортировать спецификацию по описанию. 
        /// </summary>
        public bool SortBomByDescription { get; set; }
        #endregion Common

        public double RestrictedArea { get; set; } = 5;

        #region BlockScaleFactor
        public double BlockScaleFactor { get; set; } = 1;

        #endregion BlockScaleFactor

        #region Layers

        /// <summary>
        /// The IsDefault properties compare the layer name with the same localized resource text
        /// used as this default.
        /// </summary>
        public string StructuresLayer { get; set; } = Res_Strings.settings_ByLayer;
        /// <summary>
        /// Слои не установлены
        /// </summary>
        public bool StructuresLayerIsDefault { get { return StructuresLayer == Res_Strings.settings_ByLayer; } }

        public string ConductorsLayer { get; set; } = Res_Strings.settings_ByLayer;
        /// <summary>
        /// Слои не установлены
        /// </summary>
        public bool ConductorsLayerIsDefault { get { return ConductorsLayer == Res_Strings.settings_ByLayer; } }

        public string TrenchesLayer { get; set; } = Res_Strings.settings_ByLayer;
        /// <summary>
        /// Слои не установлены
        /// </summary>
        public bool TrenchesLayerIsDefault { get { return TrenchesLayer == Res_Strings.settings_ByLayer; } }

        public string AnnotationsLayer { get; set; } = Res_Strings.settings_ByLayer;
        /// <summary>
        /// Слои не установлены
        /// </summary>
        public bool AnnotationsLayerIsDefault { get { return AnnotationsLayer == Res_Strings.settings_ByLayer; } }
        #endregion Layers

        /// <summary>
        /// Location, до знака "_".        
        /// </summary>
        public string GlobalizedLocation
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Location))
                {
                    return String.Empty;
                }
                string globalizedLocation;
                // Cuts Location at the first '_', e.g. "AB_CD" gives "AB". A leading '_' or no '_'
                // returns Location unchanged, and null or whitespace gives an empty string.
                if (Location.IndexOf('_') != -1 && Location.IndexOf('_') != 0)
                    globalizedLocation = Location.Substring(0, Location.IndexOf('_'));
                else
                    globalizedLocation = Location;
                return globalizedLocation;
            }
        }

        
                       
        public object Clone()
        {
            // MemberwiseClone copies fields one to one. Every field declared here is a string or a
            // value type, so later assignments on the clone leave the original unchanged.
            return MemberwiseClone();
        }


        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "AltBlocksFile":
                        // The path is checked only while the alternate file is in use. File.Exists
                        // returns false for a null or empty path, so that case is reported too.
                        if (UseAltBlocksFile && !File.Exists(AltBlocksFile))
                            return "Incorrect file path";
                        break;
                    case "AltUserDBFile":
                        if (UseAltUserDBFile && !File.Exists(AltUserDBFile))
                            return "Incorrect file path";
                        break;
                    case "AdditionalPercent":
                        if (AdditionalPercent < 0)
                            return Res_Strings.valueMustBePositive2;                       
                        break;
                    case "StructuresLayer":
                        // Whitespace-only layer names are rejected along with null and empty ones.
                        if (String.IsNullOrWhiteSpace(StructuresLayer))
                            return "Layer name can not be empty";
                        break;
                    case "ConductorsLayer":
                        if (String.IsNullOrWhiteSpace(ConductorsLayer))
                            return "Layer name can not be empty";
                        break;
                    case "TrenchesLayer":
                        if (String.IsNullOrWhiteSpace(TrenchesLayer))
                            return "Layer name can not be empty";
                        break;
                    case "AnnotationsLayer":
                        if (String.IsNullOrWhiteSpace(AnnotationsLayer))
                            return "Layer name can not be empty";
                        break;
                    default:
                        break;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// No object-level error; checks run per property in the indexer.
        /// </summary>
        public string Error
        {
            get { return null; }
        }
        /// <summary>
        /// Рисовать надпись с длиной проводника около опоры для MLeader (только у TakeOffLabelMLeader)
        /// </summary>
        public bool MLeaderShowConductorLength { get; set; } = true;
        /// <summary>
        /// Рисовать надпись с длиной проекции проводника около опоры для MLeader (только у TakeOffLabelMLeader)
        /// </summary>
        public bool MLeaderShowPlanLength { get; set; } = true;
    }
}
