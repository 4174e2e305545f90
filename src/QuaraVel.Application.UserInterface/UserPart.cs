/*
 * Holds one part's editable values for data binding and reports validation messages through
 * IDataErrorInfo. Only ID_element and OverridesDBPart raise change notifications when set; the
 * other properties are plain auto-properties. The indexer returns a localized message for a
 * property name, and the empty string means that property is valid.
 */
using QuaraVel.Core.Entities;
using QuaraVel.Core.Utilities;
using System.ComponentModel;
using QuaraVel.Resources;

namespace QuaraVel.Application.UserInterface
{
    public class UserPart : BaseNotifyPropertyChanged, IDataErrorInfo
    {
        public int Id_default_heading { get; set; }
        private string id_element;
        public string ID_element {
            get { return id_element; }
            set {
                id_element = value;
                OnPropertyChanged("ID_element");
            }
        }
        public string LongName { get; set; }
        public string Code { get; set; }
        public string Supplier { get; set; }
        public double Weight { get; set; }
        /// <summary>
        /// Defaults to the localized pieces unit, so a new part passes the Unit check until the
        /// value is cleared.
        /// </summary>
        public string Unit { get; set; } = Res_Strings.units_pcs;
        private bool overridesDBPart;
        public bool OverridesDBPart
        {
            get { return overridesDBPart; }
            set { overridesDBPart = value;
                OnPropertyChanged("OverridesDBPart");
            }
        }

        public string this[string columnName]
        {
            get
            {
                string result = string.Empty;

                // Property names not listed, such as LongName or Code, always return the empty
                // string and so count as valid.
                switch (columnName)
                {
                    case "ID_element":
                        if (string.IsNullOrEmpty(this.ID_element))
                            result = string.Format(Res_Strings.valueCannotBeEmpty, Res_Strings.sp_type);
                        break;
                    case "Unit":
                        if (string.IsNullOrEmpty(this.Unit))
                            result = string.Format(Res_Strings.valueCannotBeEmpty, Res_Strings.sp_unit);
                        break;
                    case "Weight":
                        // Only values below zero fail, so a Weight of 0 is accepted.
                        if (this.Weight < 0)
                            result = string.Format(Res_Strings.valueMustBePositive, Res_Strings.sp_weight);
                        break;
                    default:
                        break;
                }

                return result;
            }
        }

        public string Error
        {
            // No object-level error is reported, so any messages come only from the per-property
            // indexer.
            get { return null; }
        }
    }
}
