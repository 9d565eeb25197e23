/*
 * Searches issue line items for a user. It first checks the View_Issue_Line_Items claim, then
 * applies paging defaults from the "PageListSize" application parameter and validates the filter.
 * Only then does it query the repository and return the page with paging information. Every
 * failure comes back as a response carrying an info entry rather than as a thrown exception.
 */
using FluentValidation;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Business.Billing.Interfaces;
using Obverel.Domain.DataAccess.Repository.Billing;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Models.Billing;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Billing
{
    public class IssueLineItemInteractor : IIssueLineItemInteractor
    {
        private readonly Licensing.Interfaces.IApplicationParameterInteractor _applicationParameterInteractor;
        private readonly ILogger<IIssueLineItemInteractor> _logger;
        private readonly IClaimsAuthorizer _claimsAuthorizer;
        private readonly IValidator<IssueLineItemRootFilter> _filterValidator;
        private readonly IIssueLineItemRepository _issueLineItemRepository;

        public IssueLineItemInteractor(ILogger<IIssueLineItemInteractor> logger, IClaimsAuthorizer claimsAuthorizer, IValidator<IssueLineItemRootFilter> filterValidator, IIssueLineItemRepository issueLineItemRepository, IApplicationParameterInteractor applicationParameterInteractor)
        {
            _logger = logger;
            _claimsAuthorizer = claimsAuthorizer;
            _filterValidator = filterValidator;
            _issueLineItemRepository = issueLineItemRepository;
            _applicationParameterInteractor = applicationParameterInteractor;
        }

        public async Task<PagedServiceLayerResponse<ViewIssueLineItem>> Search(IssueLineItemRootFilter filter, IUserIds initiatingUser, CancellationToken cancellationToken = default)
        {
            try
            {
                // An unauthorized user gets an Unauthorized info entry back before any paging
                // defaults, validation or data access happen.
                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.View_Issue_Line_Items, initiatingUser))
                {
                    return new PagedServiceLayerResponse<ViewIssueLineItem>()
                        .AddInfo<Unauthorized>("User is not authorized to view Line Items");
                }

                // This runs before validation, so the validator and the later AddPagingInformation
                // call both see the page size and number as they stand after this call.
                filter.SetDefaultPagingIfNeeded(_applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("PageListSize"));

                var response = await new PagedServiceLayerResponse<ViewIssueLineItem>().AddValidationAsync(_filterValidator, filter, cancellationToken);

                // Validation errors are returned in the fresh response as they are, and the
                // repository is not queried.
                if (response.HasErrors)
                {
                    return response;
                }

                var searchResults = await _issueLineItemRepository.SearchAsync(filter, cancellationToken);

                // TotalItems is the count across all pages, while Items holds only the current
                // page, so paging information can be built from both.
                return new PagedServiceLayerResponse<ViewIssueLineItem>(searchResults.Items)
                    .AddPagingInformation(searchResults.TotalItems, filter.PageSize, filter.PageNumber);
            }
            catch (Exception ex)
            {
                // The catch takes every exception, including an OperationCanceledException from
                // the token, logs it and turns it into a generic Error response.
                _logger.LogError(ex, "An error occurred while searching for issue line items.");
                return new PagedServiceLayerResponse<ViewIssueLineItem>()
                    .AddInfo<Error>("An error occurred while searching for issue line items.");
            }
        }
    }
}
