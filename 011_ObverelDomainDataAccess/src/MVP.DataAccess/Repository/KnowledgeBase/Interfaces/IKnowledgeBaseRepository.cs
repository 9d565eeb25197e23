/*
 * Reads single knowledge base articles and categories by int id and pages categories by filter; it
 * also writes article archive fields and new categories.
 */
using Obverel.Domain.DataAccess.Models.KnowledgeBase;
using Obverel.Domain.Models;
using Obverel.Domain.Models.KnowledgeBase;

namespace Obverel.Domain.DataAccess.Repository.KnowledgeBase.Interfaces;

public interface IKnowledgeBaseRepository
{
    /// <summary>
    /// The result is nullable, so callers must handle an id that yields nothing.
    /// </summary>
    Task<KnowledgeBaseArticle?> GetArticle(int id);
    Task<KnowledgeBaseCategory?> GetCategory(int id);

    Task<Paged<KnowledgeBaseCategory>> GetCategoriesPaged(KnowledgeBaseCategoryFilter filter);

    Task UpdateArticleArchiveFields(ArchiveKnowledgeBaseArticle article, string initiatingUserId);

    Task<int> CreateCategory(CreateKnowledgeBaseCategory category, string initiatingUserId);

}
