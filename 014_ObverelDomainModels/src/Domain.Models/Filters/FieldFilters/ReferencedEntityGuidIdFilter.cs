/*
 * Optional criteria on a referenced entity's Guid Iid and on its Name.
 */
namespace Obverel.Domain.Models.Filters.FieldFilters
{
    public class ReferencedEntityGuidIdFilter {
        public GuidFilter? Iid { get; set; } = null;

        public StringFilter? Name { get; set; } = null;

        
    }
}
