/*
 * Holds a batch of location creation requests; Locations stays null until assigned.
 */
using System.Collections.Generic;

namespace Obverel.Domain.Models.Location
{
    public class CreateManyLocations
    {
        public IEnumerable<CreateLocation> Locations { get; set; }
    }
}
