/*
 * Optional criteria on a referenced entity's integer Iid and Name.
 */
namespace Obverel.Domain.Models.Filters.FieldFilters
{
    public class ReferencedEntityIntIdFilter {
        public IntFilter? Iid { get; set; } = null;

        public StringFilter? Name { get; set; } = null;

        
    }
}
