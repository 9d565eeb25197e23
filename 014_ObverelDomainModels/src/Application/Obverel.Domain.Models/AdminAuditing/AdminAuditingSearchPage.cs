/*
 * Groups the inputs for an admin audit search: area and change type lists, field name mappings, a
 * start and end date, and a date format string.
 */
using System;
using System.Collections.Generic;

namespace Obverel.Domain.Models.AdminAuditing;

public class AdminAuditingSearchPage
{
    public IEnumerable<AreaPresentationName> AreaDropDownValues { get; set; }
    public IEnumerable<ChangeType> ChangeTypeDropDownValues { get; set; }
    public IEnumerable<FieldPresentationName> FieldPresentationNameMappings { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public string DateFormat { get; set; }
}
