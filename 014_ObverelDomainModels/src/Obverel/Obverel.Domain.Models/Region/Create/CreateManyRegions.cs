/*
 * Holds a batch of region creation requests, starting as an empty list.
 */
using System.Collections.Generic;

namespace Obverel.Domain.Models.Region
{
    public class CreateManyRegions
    {
        public IEnumerable<CreateRegion> Regions { get; set; } = new List<CreateRegion>();
    }
}
