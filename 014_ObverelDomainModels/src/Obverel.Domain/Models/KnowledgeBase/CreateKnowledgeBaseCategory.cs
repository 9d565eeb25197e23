/*
 * Holds the name, display order and optional organization of a knowledge base category.
 */
namespace Obverel.Domain.Models.KnowledgeBase
{
    public class CreateKnowledgeBaseCategory
    {
        public string Name { get; set; }
        public double DisplayOrder { get; set; }
        public int? OrganizationId { get; set; }
    }
}
