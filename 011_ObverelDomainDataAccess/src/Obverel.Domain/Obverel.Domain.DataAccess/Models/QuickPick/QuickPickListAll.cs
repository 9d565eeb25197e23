/*
 * Extends QuickPick with creator and modifier display names plus pagination data for listings.
 */
namespace Obverel.Domain.DataAccess.Models.QuickPick;

public class QuickPickListAll : QuickPick
{
    public string CreatedByDisplayName { get; set; }

    public string ModifiedByDisplayName { get; set; }

    public PaginationData PaginationData { get; set; }
}
