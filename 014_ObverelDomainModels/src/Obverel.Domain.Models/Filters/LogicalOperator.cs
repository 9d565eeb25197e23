/*
 * Two operators: Or is 0 and the default, And is 1.
 */
namespace Obverel.Domain.Models.Filters
{
    public enum LogicalOperator
    {
        Or,
        And
    }
}
