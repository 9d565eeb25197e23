/*
 * Handles a patch request for one issue in this order: it checks the update claim, validates the
 * request with the user and their licence permissions, applies the operations through the
 * orchestrator, and then reads the issue back through a search limited by the user's visibility
 * requirements. Results are reported on the ServiceLayerResponse rather than thrown. An
 * unauthorized user or a failed validation ends the method early without changing anything. Any
 * exception is logged and turned into a Failure info.
 */
namespace Obverel.Domain.Business.Issues.Update;

using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Issues.Interfaces;
using Obverel.Domain.Business.Issues.Update.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.Infrastructure.Caching;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Update;
using Obverel.Domain.Models.Permissions;
using Obverel.Domain.Models.Translation;
using global::Microsoft.Extensions.Logging;

public class IssuePatchInteractor(
  ILogger<IssuePatchInteractor> _logger,
  IEntityClaimsAuthorizer _entityClaimsAuthorizer,
  IValidator<PatchIssueRequest> _patchIssueValidator,
  IApplicationLicenseInteractor _applicationLicenseInteractor,
  IIssuePatchOrchestrator _issuePatchOrchestrator,
  IIssueRepository _issueRepository,
  IIssueVisibility _issueVisibility,
  ICacheScopeManager _cacheScopeManager) : IIssuePatchInteractor
{
  public async Task<ServiceLayerResponse<ViewIssue>> Patch (PatchIssueRequest request, IUserIds initiatingUser, CancellationToken cancellationToken)
  {
    var response = new ServiceLayerResponse<ViewIssue>();
    try
    {
      // The using declaration disposes the scope when the try block exits, including on early
      // returns, so the patch and the re-read share one cache scope.
      using var scope = _cacheScopeManager.BeginScope("IssuePatch");

      // Authorization runs before validation, so an unauthorized caller gets no validation
      // details; the issue number is passed as a string entity id.
      if (!await _entityClaimsAuthorizer.Authorize(EntityType.Issue, EntityClaim.UpdateIssues, request.IssueNumber.ToString(), initiatingUser))
        return response.AddInfo<Unauthorized>("User is not authorized to update this issue.");

      var applicationUserPermissions = _applicationLicenseInteractor.GetApplicationUserPermissionsForUserID(initiatingUser.Id);

      // The validator's rules can read these values through RootContextData by key, so the key
      // strings must match what the rules look up.
      var context = new ValidationContext<PatchIssueRequest>(request)
      {
        RootContextData =
        {
          ["initiatingUser"] = initiatingUser,
          ["applicationUserPermissions"] = applicationUserPermissions
        }
      };

      await response.AddValidationAsync(_patchIssueValidator, context);
      if (response.IsValidationError) return response;

      // Operations run only after validation has passed.
      await _issuePatchOrchestrator.ProcessPatchOperations(request, initiatingUser, cancellationToken);

      var updatedResponseFilter = await _issueVisibility.GetAllowedIssueRequirements(initiatingUser.Id);
      var updatedIssueResponse = await _issueRepository.Search(
        new AdvancedIssueRootFilter
        {
          ReturnAll = true,
          Filter = new AdvancedIssueFilter
          {
            IssueNumber = request.IssueNumber
          },
          PageNumber = 1,
          Properties = new IssuePropertiesFilter
          {
            IncludeDescription = true,
            IncludeUdfs = true,
            IncludeAssets = true
          }
        },
        updatedResponseFilter);

      // If the search returns no item, the response carries null data; more than one item would
      // make SingleOrDefault throw and land in the catch.
      var updatedIssue = updatedIssueResponse.Items.SingleOrDefault();
      return response.AddData(updatedIssue);
    }
    catch (Exception ex)
    {
      // This catch takes every exception, including an OperationCanceledException from the token,
      // and maps it to the same Failure message.
      LogAdapter.Error(_logger, ex.Message, ex);
      return response.AddInfo<Failure>("A problem occurred while trying to update the Issue");
    }
  }
}
