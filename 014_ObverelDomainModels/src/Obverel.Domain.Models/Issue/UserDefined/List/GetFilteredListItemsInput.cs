/*
 * Query input for the list items of one field: an optional entity id, search text, a page number
 * and an optional active-status override.
 */
using System.Collections.Generic;

namespace Obverel.Domain.Models.Issue.UserDefined.List
{
    public class GetFilteredListItemsInput
    {

        public int? EntityId { get; set; }
        public int FieldId { get; set; }
        public string? SearchText { get; set; }
        public int PageNumber { get; set; }
        public bool? ShouldIgnoreActiveStatus { get; set; }
    }
}
