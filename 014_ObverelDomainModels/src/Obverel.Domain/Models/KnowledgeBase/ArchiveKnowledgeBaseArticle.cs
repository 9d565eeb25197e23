namespace Obverel.Domain.Models.KnowledgeBase
{
    /// <summary>
    /// The fields of a knowledge base article that archiving changes.
    /// </summary>
    public class ArchiveKnowledgeBaseArticle
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public int CategoryId { get; set; }
        /// <summary>
        /// SubCategoryId is optional, while CategoryId always has a value.
        /// </summary>
        public int? SubCategoryId { get; set; }
        public bool IsPrivate { get; set; }
    }
}
