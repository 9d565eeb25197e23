/*
 * Holds a custom screen's numeric Id and its Name string.
 */
namespace Obverel.Domain.DataAccess.Models;

public class CustomScreen
{
    public int Id { get; set; }

    public string Name { get; set; }
}
