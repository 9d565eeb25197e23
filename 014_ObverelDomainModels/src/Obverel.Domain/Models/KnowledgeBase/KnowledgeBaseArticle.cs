/*
 * Extends the archived article fields (id, title, category, subcategory, privacy) with text,
 * keywords, a rich text flag and audit fields; ModifiedDate may be null.
 */
using System;

namespace Obverel.Domain.Models.KnowledgeBase
{
    public class KnowledgeBaseArticle : ArchiveKnowledgeBaseArticle
    {
        public string Text { get; set; }
        public string Keywords { get; set; }
        public bool IsRichText { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }
    }
}
