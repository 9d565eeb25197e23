/*
 * Input for creating a region from a code and a name.
 */
namespace Obverel.Domain.Models.Region;

public class CreateRegion
{
    public string Code { get; set; }
    public string Name { get; set; }
}
