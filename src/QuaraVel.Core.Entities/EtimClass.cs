/*
 * Describes an ETIM class. ClassImageLink is computed from ClassId, so ClassId "X" gives
 * "/images/classes/X.png".
 */
namespace QuaraVel.Core.Entities
{
    public class EtimClass
    {
        public string ClassId { get; set; }
        public string GroupId { get; set; }
        public string Description { get; set; }
        public string ClassImageLink { get { return "/images/classes/" + ClassId + ".png"; } }
        public double Version { get; set; }
        public string VersionDate { get; set; }
    }
}
