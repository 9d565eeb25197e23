/*
 * Lets a paged SQL row model carry the total item count alongside its page.
 */
namespace Obverel.Domain.DataAccess.Repository;

public interface IPagedSql
{
    int TotalItems { get; set; }
}
