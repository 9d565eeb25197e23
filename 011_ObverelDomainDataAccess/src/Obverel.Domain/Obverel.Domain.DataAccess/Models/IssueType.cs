/*
 * Holds an issue type's numeric Id and its Name string.
 */
namespace Obverel.Domain.DataAccess.Models;

public class IssueType
{
    public int Id { get; set; }

    public string Name { get; set; }
}
