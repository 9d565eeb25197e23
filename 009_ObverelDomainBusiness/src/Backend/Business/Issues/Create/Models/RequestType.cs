/*
 * Request kinds with explicit values 3 to 5, so default(RequestType), which is 0, matches no
 * member.
 */
namespace Obverel.Domain.Business.Issues.Create.Models
{
    public enum RequestType
    {
        Close = 3,
        Escalate = 4,
        Open = 5
    }
}
