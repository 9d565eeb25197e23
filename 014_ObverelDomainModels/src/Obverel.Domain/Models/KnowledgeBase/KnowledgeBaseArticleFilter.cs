/*
 * Article filter carrying only what the base filter and article sort options supply.
 */
using Obverel.Domain.Models.Filters;

namespace Obverel.Domain.Models.KnowledgeBase
{
    public class KnowledgeBaseArticleFilter : FilterBase<KnowledgeBaseArticleSortOptions>
    {
    }
}
