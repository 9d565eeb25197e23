/*
 * Request for more agents; AgentRequestValidator requires Agents to parse as a non-negative int.
 */
namespace Obverel.Domain.Business.Licensing.Models;

public class AgentRequest
{
    public string Agents { get; set; }
    public string Request { get; set; }
    public string Name { get; set; }
    public string Email { get; set; }
}
