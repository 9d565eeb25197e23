/*
 * Holds a recurring issue's numeric Id and its Name string.
 */
namespace Obverel.Domain.DataAccess.Models;

public class RecurringIssue
{
    public int Id { get; set; }

    public string Name { get; set; }
}
