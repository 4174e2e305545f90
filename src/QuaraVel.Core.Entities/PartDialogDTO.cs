/*
 * Plain data holder for part fields and flags, where Manufacturer is an alias over the same
 * storage as Supplier.
 */
using System;

namespace QuaraVel.Core.Entities
{
    public class PartDialogDTO
    {
        public int IdGroup { get; set; }
        public String ID { get; set; }
        public String LongName { get; set; }
        public String Code { get; set; }
        public String Supplier { get; set; }
        /// <summary>
        /// Setting either Manufacturer or Supplier changes both.
        /// </summary>
        public String Manufacturer { get => Supplier; set => Supplier = value; }
        public String Unit { get; set; }
        public double Weight { get; set; }
        public Boolean LongNameTranslationMissed { get; set; }
        public Boolean IsUserPart { get; set; }
        public Boolean IsEnabledToSelect { get; set; }
    }
}
