/*
 * Holds one bill-of-materials row for display. It keeps raw quantity, weight and price values,
 * plus string views that show zero as blank and format money with a pattern cut from
 * CurrencyFormat. Cost is recomputed on each read, and only Number raises a change notification.
 */
using System;
using QuaraVel.Resources;

namespace QuaraVel.Core.Entities
{
    public class BomRowDTO : BaseNotifyPropertyChanged
    {
        public RowStyle Style { get; set; } = RowStyle.Data;
        private string number = string.Empty;
        public string Number
        {
            get { return number; }
            set
            {
                number = value;
                OnPropertyChanged("Number");
            }
        }
        public string LongName { get; set; } = string.Empty;
        public string Id { get; set; } = string.Empty;
        public string Code { get; set; } = string.Empty;
        public string Supplier { get; set; } = string.Empty;
        public string Unit { get; set; } = string.Empty;
        public double Quantity { get; set; }
        public double Weight { get; set; }
        public string WeightToString
        {
            get
            {
                // A zero weight renders as an empty cell rather than "0"; other values use the
                // current culture's default number formatting.
                if (Weight == 0) return string.Empty;
                else return Weight.ToString();
            }
        }
        public string QuantityToString
        {
            get
            {
                if (Quantity == 0) return string.Empty;
                else return Quantity.ToString();
            }
        }
        public decimal Price { get; set; }
        public DateTime? PriceListDate { get; set; }
        /// <summary>
        /// Quantity is cast to decimal on every read, so a NaN, infinite or out-of-range quantity
        /// throws OverflowException here and in CostToString.
        /// </summary>
        public decimal Cost => Price * (decimal)Quantity;
        public string PriceToString
        {
            get
            {
                if (Price == 0) return string.Empty;
                else return Price.ToString(CurrencyFormatConverter());
            }
        }
        public string CostToString
        {
            get
            {
                if (Cost == 0) return string.Empty;
                else return Cost.ToString(CurrencyFormatConverter());
            }
        }
        public string Comment { get; set; } = string.Empty;
        public string PriceListName { get; set; } = string.Empty;
        public string CurrencyFormat { get; set; } = string.Empty;

        /// <summary>
        /// Takes the text after the first space up to and including the second double quote: ab
        /// cd"e" gives cd"e" (space at 2, quotes at 5 and 7, Substring(3, 5)). A missing part gives
        /// empty, which decimal.ToString treats as the general format.
        /// </summary>
        private string CurrencyFormatConverter() {
            if (string.IsNullOrWhiteSpace(this.CurrencyFormat)) return string.Empty;

            int indexOfSpace = this.CurrencyFormat.IndexOf(' ');
            int indexOfFirstQuotes = this.CurrencyFormat.IndexOf('"');
            int indexOfSecondQuotes = this.CurrencyFormat.IndexOf('"', indexOfFirstQuotes + 1);

            if (indexOfSpace == -1 || indexOfSecondQuotes == -1 || indexOfSpace >= indexOfSecondQuotes) return string.Empty;

            return this.CurrencyFormat.Substring(indexOfSpace + 1, indexOfSecondQuotes - indexOfSpace);
        }

        public enum Styles
        {
            H1,
            H2,
            Data
        }
    }
}
