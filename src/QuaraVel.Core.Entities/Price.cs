/*
 * Holds one price value with its price list name, optional list date and currency format.
 */
using System;

namespace QuaraVel.Core.Entities
{
    public class Price
    {        
        public string PriceListName { get; set; }
        public DateTime? PriceListDate { get; set; }
        public decimal Value { get; set; }        
        public string CurrencyFormat { get; set; }
    }
}
