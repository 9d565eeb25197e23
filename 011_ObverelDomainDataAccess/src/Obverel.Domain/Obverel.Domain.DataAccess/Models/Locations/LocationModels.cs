/*
 * Holds a location's integer Iid alongside its string LocationID, name and display name.
 */
using Obverel.Domain.DataAccess.Models.Locations;

namespace Obverel.Domain.DataAccess.Models.Locations;

public class Location
{
    public int Iid { get; set; }

    public string LocationID { get; set; }

    public string LocationName { get; set; }

    public string LocationDisplayName { get; set; }
}
