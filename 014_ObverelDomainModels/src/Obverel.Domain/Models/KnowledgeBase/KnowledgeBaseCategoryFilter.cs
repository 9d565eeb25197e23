/*
 * Filters knowledge base categories by id and name, on top of the shared base filter with category
 * sort options.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.KnowledgeBase
{
    public class KnowledgeBaseCategoryFilter : FilterBase<KnowledgeBaseCategorySortOptions>
    {
        public IntFilter Id { get; set; }
        public StringFilter Name { get; set; }
    }
}
