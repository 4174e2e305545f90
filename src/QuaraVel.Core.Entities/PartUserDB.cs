/*
 * Plain record pairing a part id with its quantity, BOM flag and comment.
 */
using System;

namespace QuaraVel.Core.Entities
{
    public class PartUserDB
    {
        public String PartId { get; set; }
        public double Quantity { get; set; }
        public Boolean UseInTheBOM { get; set; }
        public string Comment { get; set; }
    }
}
