/*
 * Visibility filter with fixed values; Open is 0 and the default, All is 2.
 */
namespace Obverel.Domain.Models.Issue.Visibility
{
    public enum Status : int
    {
        Open = 0,
        Closed = 1,
        All = 2
    }
}
