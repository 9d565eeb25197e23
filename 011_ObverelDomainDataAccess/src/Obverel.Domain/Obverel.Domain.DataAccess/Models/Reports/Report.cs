/*
 * Report definition linked to a query. It holds a title, description, sharing and
 * detail-suppression flags, and audit fields.
 */
using System;

namespace Obverel.Domain.DataAccess.Models.Reports;

public class Report
{
    public int ReportId { get; set; }

    public int QueryId { get; set; }

    public string Name { get; set; }

    public string Title { get; set; }

    public string Description { get; set; }

    public bool IsShared { get; set; }

    public bool ShouldSuppressDetails { get; set; }

    public string CreatedBy { get; set; }

    public DateTime CreatedDate { get; set; }

    public string ModifiedBy { get; set; }

    /// <summary>
    /// May be null, unlike CreatedDate, which always holds a value.
    /// </summary>
    public DateTime? ModifiedDate { get; set; }
}
