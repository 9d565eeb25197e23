/*
 * Two sortable columns; Id is 0 and the default, Title is 1.
 */
namespace Obverel.Domain.Models.KnowledgeBase
{
    public enum KnowledgeBaseArticleSortOptions
    {
        Id,
        Title
    }
}
