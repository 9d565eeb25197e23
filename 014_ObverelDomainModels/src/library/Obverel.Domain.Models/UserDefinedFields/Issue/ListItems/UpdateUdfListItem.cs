/*
 * Update request for a list item: the create fields plus the item's Iid.
 */
#nullable enable

namespace Obverel.Domain.Models.UserDefinedFields.Issue.ListItems
{
    public class UpdateUdfListItem : CreateUdfListItem
    {
        public int Iid { get; set; }
    }
}
