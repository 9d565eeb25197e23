/*
 * Holds a service level severity's numeric Id and its Name string.
 */
namespace Obverel.Domain.DataAccess.Models;

public class ServiceLevelSeverity
{
    public int Id { get; set; }

    public string Name { get; set; }
}
