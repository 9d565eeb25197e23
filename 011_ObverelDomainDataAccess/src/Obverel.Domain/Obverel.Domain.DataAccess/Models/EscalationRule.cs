/*
 * Holds an escalation rule's numeric Id and its Name string.
 */
namespace Obverel.Domain.DataAccess.Models;

public class EscalationRule
{
    public int Id { get; set; }

    public string Name { get; set; }
}
