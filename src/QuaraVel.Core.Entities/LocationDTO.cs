/*
 * Plain data holder for a location's id, name, two-letter culture name and region-selection flag.
 */
using System;

namespace QuaraVel.Core.Entities
{
    public class LocationDTO
    {
        public String Id { get; set; }
        public String Name { get; set; }
        public String CultureTwoLetterISOName { get; set; }
        public Boolean AllowUserToSelectRegion { get; set; }
    }
}
