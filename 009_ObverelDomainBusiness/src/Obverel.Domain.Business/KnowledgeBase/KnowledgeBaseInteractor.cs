/*
 * Archives knowledge-base articles by moving them into an archive category, marking them private
 * and prefixing their titles with "ARCHIVE - ". If no archive category exists, one is created on
 * demand. ArchiveArticle checks the caller's claim, finds or creates the category, and then writes
 * the article's archive fields. CanArticleBeArchived reports whether an article is not yet in that
 * archived state. Both rely on the private GetExistingArchiveCategory lookup, and both log
 * exceptions and return a Failure response instead of throwing.
 */
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.KnowledgeBase.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Models.KnowledgeBase;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.KnowledgeBase.Interfaces;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.KnowledgeBase;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.KnowledgeBase;

public class KnowledgeBaseInteractor(
    IKnowledgeBaseRepository knowledgeBaseRepository,
    IUserRepository userRepository,
    IApplicationParameterInteractor applicationParameterInteractor,
    IClaimsAuthorizer claimsAuthorizer,
    ILogger<KnowledgeBaseInteractor> logger) : IKnowledgeBaseInteractor
{
    /// <summary>
    /// Each dependency is checked once at construction, so a null argument fails with
    /// ArgumentNullException immediately rather than on first use.
    /// </summary>
    private readonly IKnowledgeBaseRepository _knowledgeBaseRepository =
        knowledgeBaseRepository ??
        throw new ArgumentNullException(nameof(knowledgeBaseRepository));

    private readonly IUserRepository _userRepository =
        userRepository ?? throw new ArgumentNullException(nameof(userRepository));

    private readonly IApplicationParameterInteractor _applicationParameterInteractor =
        applicationParameterInteractor ?? throw new ArgumentNullException(nameof(applicationParameterInteractor));

    private readonly IClaimsAuthorizer _claimsAuthorizer =
        claimsAuthorizer ?? throw new ArgumentNullException(nameof(claimsAuthorizer));
    private readonly ILogger<KnowledgeBaseInteractor> _logger =
        logger ?? throw new ArgumentNullException(nameof(logger));

    /// <summary>
    /// Returns an empty response on success, an Unauthorized info when the claim check fails, and a
    /// Failure after any exception. A missing article is not reported; nothing is updated and the
    /// response stays empty.
    /// </summary>
    public async Task<ServiceLayerResponse> ArchiveArticle(int articleId, IUserIds initiatingUser)
    {
        ServiceLayerResponse response = new ServiceLayerResponse();
        try
        {
            if (await _claimsAuthorizer.Authorize(AuthorizationClaim.ArchiveKnowledgeBaseArticle, initiatingUser))
            {
                // The category is resolved before the article is read, so the Archive category can
                // be created even when articleId matches no article.
                var archiveCategory = await GetExistingArchiveCategory();
                if (archiveCategory is null)
                {
                    var archiveCategoryId = await _knowledgeBaseRepository
                        .CreateCategory(
                        new CreateKnowledgeBaseCategory
                        {
                            Name = "Archive",
                            DisplayOrder = 999.0
                        }, initiatingUser.Id);

                    // The create call yields only an id, so the category is read back to get the
                    // entity whose Id is assigned to the article below.
                    archiveCategory = await _knowledgeBaseRepository.GetCategory(archiveCategoryId);
                    if (archiveCategory is null)
                    {
                        return new ServiceLayerResponse()
                            .AddInfo<Failure>("A problem occurred while trying to create Archive category");
                    }
                }

                var existingArticle = await _knowledgeBaseRepository.GetArticle(articleId);
                if (existingArticle != null)
                {
                    // The title is built with the prefix first and then limited to 255 characters
                    // as measured after encoding, so the prefix survives and any cut falls at the
                    // end of the title.
                    await _knowledgeBaseRepository.UpdateArticleArchiveFields(
                        new KnowledgeBaseArticle
                        {
                            Id = articleId,
                            Title = TruncateUnencodedStringSoEncodedStringWithinLimit(
                                AddOrNormalizeArchivePrefix(existingArticle.Title), 255),
                            CategoryId = archiveCategory.Id,
                            IsPrivate = true
                        }, initiatingUser.Id);
                }
            }
            else
            {
                response.AddInfo<Unauthorized>(
                    "User is not authorized to archive KB articles");
            }
            
            return response;
        }
        catch (Exception x)
        {
            _logger.Error(x.Message, x);
        }

        // Reached only when an exception was caught above.
        return new ServiceLayerResponse()
            .AddInfo<Failure>("A problem occurred while trying to archive the article");
    }

    /// <summary>
    /// A title already starting with an Archive-and-hyphen prefix is rewritten instead of being
    /// prefixed again. For example, "archive  -Setup" becomes "ARCHIVE - Setup", while "Setup"
    /// becomes "ARCHIVE - Setup". The first hyphen is always the prefix's own hyphen, because
    /// "Archive" and the trimmed whitespace contain none.
    /// </summary>
    private static string AddOrNormalizeArchivePrefix(string existingArticleTitle) =>
        DoesTitleStartWithArchiveFollowedByZeroOrMoreSpacesAndAHyphen(existingArticleTitle)
            ? "ARCHIVE - " + existingArticleTitle.Substring(existingArticleTitle.IndexOf("-") + 1).TrimStart()
            : $"ARCHIVE - {existingArticleTitle}";

    /// <summary>
    /// With page size 1 and an ascending DisplayOrder sort, the matching category with the lowest
    /// display order wins. The lookup returns null when no category has one of these names.
    /// </summary>
    private async Task<KnowledgeBaseCategory?> GetExistingArchiveCategory() =>
        (await _knowledgeBaseRepository.GetCategoriesPaged(
            new KnowledgeBaseCategoryFilter
            {
                Name = new()
                {
                    Type = StringMatchType.ExactMatchCaseInsensitive,
                    // these are hard-coded for now based upon current running
                    // site. individual client installations may require changes
                    Values = ["Archive", "Archived", "Archives"]
                },
                PageNumber = 1,
                PageSize = 1,
                Sort = new() { Field = KnowledgeBaseCategorySortOptions.DisplayOrder, Direction = SortDirection.Ascending }
            }))
            .Items.FirstOrDefault();

    /// <summary>
    /// Has no authorization check and no try/catch, so repository exceptions reach the caller.
    /// </summary>
    public async Task<ServiceLayerResponse<KnowledgeBaseCategory>> GetExistingArchiveCategory(string initiatingUserId) =>
        new ServiceLayerResponse<KnowledgeBaseCategory>().SetData(await GetExistingArchiveCategory());

    public async Task<ServiceLayerResponse<bool>> CanArticleBeArchived(int articleId, string initiatingUserId)
    {
        ServiceLayerResponse<bool> response = new ServiceLayerResponse<bool>();
        try
        {
            response = response.SetData(
                await IsArticlePublicOrWithoutArchivePrefixOrCategoryDoesNotMatchExistingArchiveCategory(
                    await _knowledgeBaseRepository.GetArticle(articleId)));
        }
        catch (Exception x)
        {
            _logger.Error(x.Message, x);
            response = response.AddInfo<Failure>(
                "A problem occurred while trying to determine if the article can be archived");
        }

        return response;
    }

    /// <summary>
    /// An article counts as already archived only when all three hold: it is private, its title has
    /// the archive prefix, and it sits in the archive category. If no archive category exists, the
    /// ?.Id comparison is against null, so the article is reported as archivable. A null article
    /// throws here, and CanArticleBeArchived turns that into a Failure.
    /// </summary>
    private async Task<bool> IsArticlePublicOrWithoutArchivePrefixOrCategoryDoesNotMatchExistingArchiveCategory(KnowledgeBaseArticle existingArticle) =>
        !existingArticle.IsPrivate ||
            !DoesTitleStartWithArchiveFollowedByZeroOrMoreSpacesAndAHyphen(existingArticle.Title) ||
            existingArticle.CategoryId !=
        (await GetExistingArchiveCategory())?.Id;

    /// <summary>
    /// Only the exact word is accepted before the hyphen. "ARCHIVE - x" matches, but "Archived - x"
    /// does not, because "d" follows "Archive".
    /// </summary>
    private static bool DoesTitleStartWithArchiveFollowedByZeroOrMoreSpacesAndAHyphen(string title) =>
        title.StartsWith("Archive", StringComparison.InvariantCultureIgnoreCase) &&
        title.Substring("Archive".Length).TrimStart().StartsWith("-");

    /// <summary>
    /// A null value is returned as null, and a limit of zero or less yields an empty string.
    /// </summary>
    private string TruncateUnencodedStringSoEncodedStringWithinLimit(string value, int limit)
    {
        string returnValue = value;
        if (returnValue != null)
        {
            if (limit <= 0)
            {
                returnValue = string.Empty;
            }
            else if (LegacyEncoding.StringAsDoubledApostropheHtml.Encode(returnValue).Length > limit)
            {
                // Characters are dropped from the end until the encoded prefix fits within limit
                // minus 3, leaving room for "...". For example, with a 300-character title in
                // which each character encodes to itself and a limit of 255, the loop stops at a
                // prefix of 252 characters, and the result is 255 characters long.
                for (var i = returnValue.Length - 1; i >= 0; i--)
                {
                    var s = returnValue.Substring(0, i);
                    if (LegacyEncoding.StringAsDoubledApostropheHtml.Encode(s).Length <= limit - 3)
                    {
                        returnValue = s + "...";
                        break;
                    }

                    // An empty string is the result only when even the empty prefix fails the
                    // check, which happens when limit is 1 or 2.
                    if (i == 0)
                    {
                        returnValue = string.Empty;
                    }
                }
            }
        }

        return returnValue;
    }
}
