/*
 * Parameterless exception type that adds no message, data or behavior to Exception.
 */
namespace Obverel.Domain.Business.IssueHub.Exceptions;

public class TabNotFoundException : Exception
{
    public TabNotFoundException() { }
}
