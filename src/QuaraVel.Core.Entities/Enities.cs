using System.ComponentModel;
using QuaraVel.Resources;

namespace QuaraVel.Core.Entities
{
    /// <summary>
    /// Product.
    /// </summary>
    public class UserPart : BaseNotifyPropertyChanged, IDataErrorInfo
    {
        private string id_element;
        private bool overridesDBPart;

        /// <summary>
        /// Gets/sets for Id_default_heading.
        /// </summary>
        public int Id_default_heading { get; set; }

        /// <summary>
        /// Gets/sets for ID_element.
        /// </summary>
        public string ID_element
        {
            get
            {
                return id_element;
            }
            set
            {
                id_element = value;
                // The change notification lets bindings re-query the indexer below, so the
                // empty-type error appears or clears as the value is edited.
                OnPropertyChanged("ID_element");
            }
        }

        public string Id { get => ID_element; set => ID_element = value; }

        public bool UseInLop { get; set; }

        /// <summary>
        /// Gets/sets for LongName.
        /// </summary>
        public string LongName { get; set; }

        /// <summary>
        /// Gets/sets for Code.
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Gets/sets for Supplier.
        /// </summary>
        public string Supplier { get; set; }

        /// <summary>
        /// Gets/sets for Unit.
        /// </summary>
        public string Unit { get; set; } = Res_Strings.units_pcs;

        /// <summary>
        /// Gets/sets for Weight.
        /// </summary>
        public double Weight { get; set; }

        /// <summary>
        /// Gets/sets for OverridesDBPart.
        /// </summary>
        public bool OverridesDBPart
        {
            get
            {
                return overridesDBPart;
            }
            set
            {
                overridesDBPart = value;
                OnPropertyChanged("OverridesDBPart");
            }
        }

        /// <summary>
        /// Clone.
        /// </summary>
        /// <returns>Cloned: UserPart.</returns>
        public UserPart Clone()
        {
            // This is a shallow copy. The fields declared in this class are strings, numbers and
            // flags, so changing the copy's values leaves the original unchanged.
            return (UserPart)MemberwiseClone();
        }

        #region IDataErrorInfo implementation
        /// <summary>
        /// This[string columnName].
        /// </summary>
        /// <param name="columnName">columnName.</param>
        /// <returns>Error description.</returns>
        public string this[string columnName]
        {
            get
            {
                // An empty string means the column is valid. Columns not listed in the switch
                // always report no error.
                string error = string.Empty;
                switch (columnName)
                {
                    case "ID_element":
                        // Only null or "" is rejected; a whitespace-only type passes.
                        if (string.IsNullOrEmpty(ID_element))
                        {
                            error = string.Format(Res_Strings.valueCannotBeEmpty, Res_Strings.sp_type);
                        }

                        break;
                    case "Unit":
                        if (string.IsNullOrEmpty(Unit))
                        {
                            error = string.Format(Res_Strings.valueCannotBeEmpty, Res_Strings.sp_unit);
                        }

                        break;
                    case "Weight":
                        // Zero passes; only a weight below zero produces the error.
                        if (Weight < 0)
                        {
                            error = string.Format(Res_Strings.valueMustBePositive, Res_Strings.sp_weight);
                        }

                        break;
                }

                return error;
            }
        }

        /// <summary>
        /// Error.
        /// </summary>
        public string Error
        {
            // A null result means there is no object-level error; all checks run per property
            // through the indexer.
            get { return null; }
        }
        #endregion  // IDataErrorInfo impl.
    }

    /// <summary>
    /// Work.
    /// </summary>
    public class Work : BaseNotifyPropertyChanged
    {
        private double quantity;

        /// <summary>
        /// Gets/sets for Id.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets/sets for Name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets/sets for DefaultUnit.
        /// </summary>
        public string DefaultUnit { get; set; }

        /// <summary>
        /// Gets/sets for UserUnit.
        /// </summary>
        public string UserUnit { get; set; }

        /// <summary>
        /// Gets for Unit; setting it sets DefaultUnit.
        /// </summary>
        public string Unit
        {
            get
            {
                // The coalescing operator tests only for null. A UserUnit of "" therefore still
                // overrides DefaultUnit, while a null UserUnit falls back to it.
                return UserUnit ?? DefaultUnit;
            }
            set { DefaultUnit = value; }
        }

        /// <summary>
        /// Gets/sets for UserPriceCoef.
        /// </summary>
        public decimal? UserPriceCoef { get; set; }

        /// <summary>
        /// Gets/sets for DefaultPrice.
        /// </summary>
        public decimal? DefaultPrice { get; set; }

        /// <summary>
        /// Gets for Price.
        /// </summary>
        public decimal? Price
        {
            get
            {
                // Without a default price there is no price at all, even when a coefficient is
                // set.
                if (!DefaultPrice.HasValue)
                {
                    return null;
                }
                else if (!UserPriceCoef.HasValue)
                {
                    return DefaultPrice;
                }
                else
                {
                    // The coefficient scales the default price, e.g. DefaultPrice 200 and
                    // UserPriceCoef 1.5 give 300. Decimal multiplication throws OverflowException
                    // if the product exceeds the decimal range.
                    return UserPriceCoef.Value * DefaultPrice.Value;
                }
            }
        }

        /// <summary>
        /// Gets/sets for FolderId.
        /// </summary>
        public int FolderId { get; set; }

        /// <summary>
        /// Gets/sets for Quantity.
        /// </summary>
        public double Quantity
        {
            get
            {
                return quantity;
            }
            set
            {
                quantity = value;
                // Quantity is the only property of this class that raises a change notification;
                // the other setters change their values silently.
                OnPropertyChanged("Quantity");
            }
        }

        public bool IsOn { get; set; } = true;

        /// <summary>
        /// Gets/sets for IsUserWork.
        /// </summary>
        public bool IsUserWork { get; set; }

        /// <summary>
        /// Gets/sets for IsEnabledToSelect.
        /// </summary>
        public bool IsEnabledToSelect { get; set; }

        /// <summary>
        /// Gets/sets for IdNotFound.
        /// </summary>
        public bool IdNotFound { get; set; }

        /// <summary>
        /// Clone.
        /// </summary>
        /// <returns>Cloned: Work.</returns>
        public Work Clone()
        {
            // This is a shallow copy; Quantity and the other fields are copied by value, so
            // editing the clone does not touch the original.
            return (Work)MemberwiseClone();
        }
    }
}
