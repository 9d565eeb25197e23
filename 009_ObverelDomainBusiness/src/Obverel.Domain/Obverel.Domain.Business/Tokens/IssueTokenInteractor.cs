/*
 * Serves token searches and token category lists for an initiating user. Search first applies
 * default paging and validates the filter, then checks the Menu_ApiTokens claim. GetCategories
 * checks only the claim. Both then build a TokenInternalFilter that carries the key exclusions
 * computed for that user and query the repository. Search returns one page plus paging information
 * and turns any exception into a logged Failure response. GetCategories reads every page, 100 rows
 * at a time, and reduces the tokens to sorted distinct categories.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Tokens.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Tokens.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Tokens;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Tokens
{
    public class IssueTokenInteractor : IIssueTokenInteractor
    {
        private readonly IIssueTokenRepository _issueTokenRepository;
        private readonly IApplicationParameterInteractor _parameterInteractor;
        private readonly IClaimsAuthorizer _claimsAuthorizer;
        private readonly ILogger<IssueTokenInteractor> _logger;
        private readonly IValidator<TokenFilter> _tokenFilterValidator;
        private readonly ITokenKeysToExcludeInteractor _tokenKeysToExcludeInteractor;

        public IssueTokenInteractor(ILogger<IssueTokenInteractor> logger, IIssueTokenRepository issueTokenRepository, IApplicationParameterInteractor parameterInteractor, IClaimsAuthorizer claimsAuthorizer, IValidator<TokenFilter> tokenFilterValidator, ITokenKeysToExcludeInteractor tokenKeysToExcludeInteractor)
        {
            _logger = logger;
            _issueTokenRepository = issueTokenRepository;
            _parameterInteractor = parameterInteractor;
            _claimsAuthorizer = claimsAuthorizer;
            _tokenFilterValidator = tokenFilterValidator;
            _tokenKeysToExcludeInteractor = tokenKeysToExcludeInteractor;
        }

        /// <summary>
        /// Fills in default paging from the "PageListSize" application parameter before validating,
        /// so the validator sees the defaulted values. This changes the caller's filter object in
        /// place. The result is the response's IsSuccess after the validator's outcome has been
        /// added to it.
        /// </summary>
        private async Task<bool> ValidateTokenFilter<T>(TokenFilter filter, T response) where T : ServiceLayerResponse<IEnumerable<Token>>
        {
            filter.SetDefaultPagingIfNeeded(_parameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("PageListSize"));
            await response.AddValidationAsync(_tokenFilterValidator, filter);
            return response.IsSuccess;
        }

        /// <summary>
        /// Filter validation runs before authorization and each check returns on its first failure.
        /// An invalid filter is therefore reported as a validation problem even for a user without
        /// the claim.
        /// </summary>
        private async Task<bool> ValidateSearchRequest(TokenFilter filter, IUserIds initiatingUser, PagedServiceLayerResponse<Token> response)
        {
            if (!await ValidateTokenFilter(filter, response)) return false;

            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.Menu_ApiTokens, initiatingUser))
            {
                response.AddInfo<Unauthorized>("You are not authorized to access Tokens");
                return false;
            }

            return true;
        }

        private async Task<bool> ValidateGetCategoriesRequest(IUserIds initiatingUser, ServiceLayerResponse<IEnumerable<string>> response)
        {
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.Menu_ApiTokens, initiatingUser))
            {
                response.AddInfo<Unauthorized>("You are not authorized to access Token Categories");
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Pages through every token not excluded for the user, with no category criteria set. The
        /// loop stops once the collected count reaches TotalItems or a page comes back empty. For
        /// example, with TotalItems 250, pages 1 to 3 bring 100, 100 and 50 rows, and 250 &lt;= 250
        /// ends the loop. The empty-page check also stops it if TotalItems is larger than what the
        /// repository actually returns.
        /// </summary>
        private async Task<IEnumerable<Token>> GetAllTokens(string initiatingUserId)
        {
            var tokens = new List<Token>();
            var filter = new TokenInternalFilter
            {
                KeysToExclude = await _tokenKeysToExcludeInteractor.GenerateTokenKeysToExclude(initiatingUserId),
                PageNumber = 1,
                PageSize = 100
            };

            while (true)
            {
                var page = await _issueTokenRepository.Search(filter, initiatingUserId);
                tokens.AddRange(page.Items);
                if (page.TotalItems <= tokens.Count || page.Items.Count == 0) break;

                filter.PageNumber += 1;
            }

            return tokens;
        }

        public async Task<PagedServiceLayerResponse<Token>> Search(TokenFilter filter, IUserIds initiatingUser)
        {
            try
            {
                // The response starts with an empty list, so an early return after failed
                // validation or authorization carries empty data.
                var response = new PagedServiceLayerResponse<Token>().SetData(new List<Token>().AsEnumerable());
                if (!await ValidateSearchRequest(filter, initiatingUser, response)) return response;

                // Paging values come from the caller's filter after ValidateTokenFilter applied
                // its defaults. The key exclusions are computed for this user on every call.
                var internalFilter = new TokenInternalFilter
                {
                    PageNumber = filter.PageNumber,
                    PageSize = filter.PageSize,
                    Category = filter.Category,
                    CategoryOrFieldName = filter.CategoryOrFieldName,
                    KeysToExclude = await _tokenKeysToExcludeInteractor.GenerateTokenKeysToExclude(initiatingUser.Id)
                };

                var searchResult = await _issueTokenRepository.Search(internalFilter, initiatingUser.Id);
                // Paging information combines the repository's total count with the caller's page
                // number and page size.
                return response.SetData(searchResult.Items.AsEnumerable()).AddPagingInformation(searchResult.TotalItems, filter);
            }
            catch (System.Exception e)
            {
                // Any exception is logged and replaced by a fresh response holding a generic
                // Failure message, so the caller never sees the exception itself.
                _logger.Error(e.Message, e);
                return new PagedServiceLayerResponse<Token>().AddInfo<Failure>("Something went wrong trying to access Tokens.");
            }
        }

        public async Task<ServiceLayerResponse<IEnumerable<string>>> GetCategories(IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse<IEnumerable<string>>().SetData(new List<string>());
            if (!await ValidateGetCategoriesRequest(initiatingUser, response)) return response;

            // Every matching token is loaded just to collect their categories, so the cost grows
            // with the total token count.
            var tokens = await GetAllTokens(initiatingUser.Id);
            // The query is deferred, but the tokens are already in a list. For example, categories
            // "b", "a", "b" become "a", "b" under the default string ordering.
            var categories = tokens.Select(t => t.Category).Distinct().OrderBy(t => t);
            return response.SetData(categories);
        }
    }
}
