/*
 * Records one list field's change as an old and a new list item id, either of which may be null.
 */
namespace Obverel.Domain.Models.Issue.Update
{
    public class ChangedListUdf
    {
        public int UDFieldsID { get; set; }
        public int UDFKeyID { get; set; }

        public int? OldListItemId { get; set; }
        public int? NewListItemId { get; set; }
    }
}
