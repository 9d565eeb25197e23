namespace Obverel.Domain.Models.KnowledgeBase
{
    public enum KnowledgeBaseCategorySortOptions
    {
        /// <summary>
        /// DisplayOrder, below the note, takes its own value, 2.
        /// </summary>
        Id,
        Name,

        // Names the other parts use for this enum.
        DisplayOrder,
    }
}
