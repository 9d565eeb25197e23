/*
 * Nullable last-modifier id and modification time, both settable so updates can be stamped.
 */
namespace Obverel.ApiV2.Site.Models.Interfaces
{
    public interface IModifiedAudit
    {
        int? ModifiedByUserIid { get; set; }

        DateTimeOffset? ModifiedDate { get; set; }
    }
}
