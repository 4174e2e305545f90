/*
 * Holds the fields of a lead request as plain settable strings: phone, user name, region, part,
 * supplier, GostBomJson and plugin version.
 */
namespace QuaraVel.Core.Entities
{
    public class LeadRequest
    {
        public string Phone { get; set; }

        public string UserName { get; set; }

        public string Region { get; set; }

        public string PartId { get; set; }

        public string Supplier { get; set; }

        public string GostBomJson { get; set; }

        public string PluginVersion { get; set; }
    }
}
