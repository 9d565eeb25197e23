/*
 * Adds the id and the created and modified audit fields to the category creation fields;
 * ModifiedDate may be null.
 */
using System;

namespace Obverel.Domain.Models.KnowledgeBase
{
    public class KnowledgeBaseCategory : CreateKnowledgeBaseCategory
    {
        public int Id { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }
    }
}
