/*
 * Optional criteria on a referenced entity's string Id, integer Iid and Name.
 */
namespace Obverel.Domain.Models.Filters.FieldFilters
{
    public class ReferencedEntityStringIdFilter {
        public StringFilter? Id { get; set; } = null;

        public IntFilter? Iid { get; set; } = null;

        public StringFilter? Name { get; set; } = null;

        
    }
}
