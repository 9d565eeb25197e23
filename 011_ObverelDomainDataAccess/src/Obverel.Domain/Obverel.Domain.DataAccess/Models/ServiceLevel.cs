/*
 * Holds a service level's numeric Id and its Name string.
 */
namespace Obverel.Domain.DataAccess.Models;

public class ServiceLevel
{
    public int Id { get; set; }

    public string Name { get; set; }
}
