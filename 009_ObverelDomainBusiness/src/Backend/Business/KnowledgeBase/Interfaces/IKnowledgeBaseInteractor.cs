using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Models.KnowledgeBase;
using Obverel.Domain.Models.KnowledgeBase;
using Obverel.Domain.Models;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.KnowledgeBase.Interfaces
{
    public interface IKnowledgeBaseInteractor
    {
        Task<ServiceLayerResponse<KnowledgeBaseCategory>> GetExistingArchiveCategory(string initiatingUserId);
        Task<ServiceLayerResponse> ArchiveArticle(int articleId, IUserIds initiatingUser);

        /// <summary>
        /// Determines whether a knowledge base article is eligible for archiving.
        /// </summary>
        /// <param name="articleId">The article to check.</param>
        /// <param name="initiatingUserId">The user requesting the check.</param>
        /// <returns>Response with true if the article can be archived (active and not already archived).</returns>
        Task<ServiceLayerResponse<bool>> CanArticleBeArchived(int articleId, string initiatingUserId);
    }
}
