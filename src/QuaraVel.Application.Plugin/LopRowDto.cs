/*
 * Two property-only data carriers: a row with descriptive text fields, a count and a list of part
 * entries, each entry an id with a quantity.
 */
using System.Collections.Generic;

namespace QuaraVel.Application.Plugin;

public class LopRowDto
{
    public string Name { get; set; }
    public string Numbers { get; set; }
    public string ObjectType { get; set; }
    public string Description { get; set; }

    public string Project { get; set; }
    public string Drawing { get; set; }

    public int Count { get; set; }
    /// <summary>
    /// Starts as an empty list, so Parts is non-null unless reassigned.
    /// </summary>
    public List<LopPartDto> Parts { get; set; } = new List<LopPartDto>();
}

public class LopPartDto
{
    public string Id { get; set; }
    public double Quantity { get; set; }
}
