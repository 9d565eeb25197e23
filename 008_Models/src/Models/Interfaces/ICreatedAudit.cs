/*
 * Nullable creator id and creation time, both settable so records can be stamped.
 */
namespace Obverel.ApiV2.Site.Models.Interfaces
{
    public interface ICreatedAudit
    {
        int? CreatedByUserIid { get; set; }

        DateTimeOffset? CreatedDate { get; set; }
    }
}
