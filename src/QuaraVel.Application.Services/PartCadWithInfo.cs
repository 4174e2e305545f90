/*
 * Pairs a part's CAD model with its part info.
 */
using QuaraVel.Core.Entities;

namespace QuaraVel.Application.Services
{
    internal class PartCadWithInfo
    {
        public PartCadModel CadModel { get; set; }
        public PartInfo PartInfo { get; set; }
    }
}
