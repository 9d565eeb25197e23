/*
 * Holds the record count, current and maximum page numbers, and rows per page.
 */
namespace Obverel.Domain.DataAccess.Models;

public class PaginationData
{
    public int RecordCount { get; set; }

    public int CurrentPageNumber { get; set; }

    public int MaxPageNumber { get; set; }

    public int RowsPerPage { get; set; }
}
