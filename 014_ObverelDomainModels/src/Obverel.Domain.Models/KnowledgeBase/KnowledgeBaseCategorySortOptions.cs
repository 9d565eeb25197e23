namespace Obverel.Domain.Models.KnowledgeBase
{
    public enum KnowledgeBaseCategorySortOptions
    {
        Id,
        Name,
    }
}
