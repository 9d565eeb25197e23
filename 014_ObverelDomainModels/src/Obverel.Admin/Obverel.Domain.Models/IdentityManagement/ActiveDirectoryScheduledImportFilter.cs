/*
 * Field conditions for querying scheduled Active Directory imports, mirroring
 * ViewActiveDirectoryScheduledImport: integer, string, date and boolean conditions for each
 * column, a modifier condition, paging and ActiveDirectoryScheduledImportSortOptions sorting. The
 * time columns use DateFilter.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.IdentityManagement;

public class ActiveDirectoryScheduledImportFilter : FilterBase<ActiveDirectoryScheduledImportSortOptions>
{
    public IntFilter ScheduleID { get; set; }
    public IntFilter ADParametersID { get; set; }
    public StringFilter ADGroupOU { get; set; }
    public StringFilter ADFreq { get; set; }
    public StringFilter ADDay { get; set; }
    public DateFilter ADTime { get; set; }
    public DateFilter ADLastImportDate { get; set; }
    public DateFilter ADTimeToRun { get; set; }
    public BooleanFilter ADNewFlag { get; set; }
    public BooleanFilter ADInactive { get; set; }
    public ReferencedEntityStringIdFilter ModifiedBy { get; set; }
}
