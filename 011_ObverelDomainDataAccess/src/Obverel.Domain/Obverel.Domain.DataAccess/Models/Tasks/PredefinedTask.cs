/*
 * Holds a predefined task's numeric Id and its Name string.
 */
namespace Obverel.Domain.DataAccess.Models.Tasks;

public class PredefinedTask
{
    public int Id { get; set; }

    public string Name { get; set; }
}
