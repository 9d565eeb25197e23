/*
 * Handles issue-type operations: counting the issues that use an issue type, paged search, create,
 * update, toggling active status and delete. Each method builds a response object that collects
 * info messages instead of throwing. Search, Create and Update first fill in defaults from
 * application parameters. Those three and Delete then run a validator and, only if it passes,
 * check the matching authorization claim before calling the repositories. Create and Update read
 * the saved row back through the repository Search by id, and any exception is logged and added to
 * the same response as an Error info.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Common.Interfaces;
using Obverel.Domain.Business.IssueTypes.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Common.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Subtypes.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.IssueTypes;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.IssueTypes;

/// <summary>
/// Holds only readonly injected dependencies, so calls share no mutable state; every public method
/// returns a response rather than letting exceptions escape.
/// </summary>
public class IssueTypeInteractor : IIssueTypeInteractor, IActiveToggle
{
    private readonly ILogger<IssueTypeInteractor> _logger;
    private readonly IValidator<CreateIssueType> _issueTypeBaseValidator;
    private readonly IValidator<UpdateIssueType> _updateIssueTypeValidator;
    /// <summary>
    /// Used by Delete on a ViewIssueType that carries only the id to be removed.
    /// </summary>
    private readonly IValidator<ViewIssueType> _deleteIssueTypeValidator;
    private readonly IValidator<IssueTypeFilter> _issueTypeFilterValidator;
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly IIssueTypeRepository _issueTypesRepository;
    private readonly ISubtypeRepository _subTypesRepository;
    private readonly IApplicationParameterInteractor _applicationParameterInteractor;

    public IssueTypeInteractor(
        ILogger<IssueTypeInteractor> logger,
        IValidator<CreateIssueType> issueTypeBaseValidator,
        IValidator<UpdateIssueType> updateIssueTypeValidator,
        IValidator<ViewIssueType> deleteIssueTypeValidator,
        IValidator<IssueTypeFilter> issueTypeFilterValidator,
        IClaimsAuthorizer claimsAuthorizer,
        IIssueTypeRepository issueTypesRepository,
        ISubtypeRepository subTypesRepository,
        IApplicationParameterInteractor applicationParameterInteractor)
    {
        _logger = logger;
        _issueTypeBaseValidator = issueTypeBaseValidator;
        _updateIssueTypeValidator = updateIssueTypeValidator;
        _deleteIssueTypeValidator = deleteIssueTypeValidator;
        _issueTypeFilterValidator = issueTypeFilterValidator;
        _claimsAuthorizer = claimsAuthorizer;
        _issueTypesRepository = issueTypesRepository;
        _subTypesRepository = subTypesRepository;
        _applicationParameterInteractor = applicationParameterInteractor;
    }

    /// <summary>
    /// Requires the delete claim rather than a view claim, and passes the id straight to the
    /// repository without validation.
    /// </summary>
    public async Task<ServiceLayerResponse<int>> GetParentIssueCountBeforeDelete(int issueTypeId, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse<int>();

        try
        {
            var isAuthorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.IssueTypeDelete, initiatingUser);
            if (!isAuthorized)
            {
                return response.AddInfo<Unauthorized>("User is not authorized to delete an IssueType");
            }

            var issueCount = await _issueTypesRepository.GetIssueCount(issueTypeId);

            return response.SetData(issueCount).AddInfo<Success>("Issue count retrieved successfully");
        }
        catch (Exception e)
        {
            // Any info already on the response is kept, and the Error info is appended after it.
            _logger.Error("A problem occurred while counting parent issues", e);
            response.AddInfo<Error>("A problem occurred while counting parent issues");
        }

        return response;
    }

    public async Task<PagedServiceLayerResponse<ViewIssueType>> Search(IssueTypeRootFilter filter, IUserIds initiatingUser)
    {
        var response = new PagedServiceLayerResponse<ViewIssueType>();
        try
        {
            // Paging defaults are applied to the root filter before validation, but only the inner
            // Filter is validated.
            var defaultPageSize = _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("PageListSize");
            filter.SetDefaultPagingIfNeeded(defaultPageSize);

            await response.AddValidationAsync(_issueTypeFilterValidator, filter.Filter);

            // Validation runs before the claim check, so an unauthorized caller with an invalid
            // filter gets validation messages rather than Unauthorized.
            if (response.IsSuccess)
            {
                var isAuthorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.IssueTypeView, initiatingUser);
                if (!isAuthorized)
                {
                    return response.AddInfo<Unauthorized>("User is not authorized to view an IssueType");
                }

                var searchResults = await _issueTypesRepository.Search(filter);

                // The repository's total count, not the number of returned items, is passed with
                // the filter to build the paging information.
                return response.SetData(searchResults.Items).AddPagingInformation(searchResults.TotalItems, filter);
            }
        }
        catch (Exception e)
        {
            _logger.Error("A problem occurred while viewing the IssueType", e);
            response.AddInfo<Error>("A problem occurred while viewing the IssueType");
        }

        return response;
    }

    public async Task<ServiceLayerResponse<ViewIssueType>> Create(CreateIssueType issueType, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse<ViewIssueType>();

        try
        {
            // A null or zero form id is replaced by the CustomScreenDefault parameter before
            // validation, so the validator's existence check tests the default form.
            if (!issueType.IssueFormIid.HasValue || issueType.IssueFormIid == 0)
            {
                var defaultId = _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("CustomScreenDefault");
                issueType.IssueFormIid = defaultId;
            }

            await response.AddValidationAsync(_issueTypeBaseValidator, issueType);
            if (response.IsSuccess)
            {
                var isAuthorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.IssueTypeCreate, initiatingUser);
                if (!isAuthorized)
                {
                    return response.AddInfo<Unauthorized>("User is not authorized to create an IssueType");
                }

                // Create returns the new id, which is then used to read back the stored view.
                var id = await _issueTypesRepository.Create(issueType, initiatingUser.Id);
                // IntMatchType.Any with a single value selects just the row with that id.
                var issueTypes = await _issueTypesRepository.Search(new IssueTypeRootFilter
                {
                    Filter = new IssueTypeFilter
                    {
                        Iid = new IntFilter
                        {
                            Type = Models.Filters.FieldFilters.IntMatchType.Any,
                            Values = new List<int> { id }
                        }
                    }
                });

                // Single throws unless exactly one row matched; the catch then reports Error even
                // though the insert has already run.
                return response.SetData(issueTypes.Items.Single()).AddInfo<Success>("IssueType Created!");
            }
        }
        catch (Exception e)
        {
            _logger.Error("A problem occurred while saving the IssueType", e);
            response.AddInfo<Error>("A problem occurred while saving the IssueType");
        }

        return response;
    }

    public async Task<ServiceLayerResponse<ViewIssueType>> Update(UpdateIssueType issueType, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse<ViewIssueType>();

        try
        {
            // Unlike Create, only a null form id gets the default; an explicit 0 reaches the
            // update validator unchanged.
            if (issueType.IssueFormIid.HasValue == false)
            {
                var defaultId = _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("CustomScreenDefault");
                issueType.IssueFormIid = defaultId;
            }

            await response.AddValidationAsync(_updateIssueTypeValidator, issueType);
            if (response.IsSuccess)
            {
                var isAuthorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.IssueTypeUpdate, initiatingUser);
                if (!isAuthorized)
                {
                    return response.AddInfo<Unauthorized>("User is not authorized to update an IssueType");
                }

                await _issueTypesRepository.Update(issueType, initiatingUser.Id);

                var issueTypes = await _issueTypesRepository.Search(new IssueTypeRootFilter
                {
                    Filter = new IssueTypeFilter
                    {
                        Iid = new IntFilter
                        {
                            Type = Models.Filters.FieldFilters.IntMatchType.Any,
                            Values = new List<int> { issueType.Id }
                        }
                    }
                });

                // First throws if the search finds nothing, which the catch turns into Error after
                // the update has already been applied.
                return response.SetData(issueTypes.Items.First()).AddInfo<Success>("IssueType Updated!");
            }
        }
        catch (Exception e)
        {
            _logger.Error("A problem occurred while updating the IssueType", e);
            response.AddInfo<Error>("A problem occurred while updating the IssueType");
        }

        return response;
    }

    public async Task<ServiceLayerResponse<bool>> SetActiveStatus(int issueTypeId, bool isActive, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse<bool>();

        try
        {
            var isAuthorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.IssueTypeUpdate, initiatingUser);
            if (!isAuthorized)
            {
                return response.AddInfo<Unauthorized>("User is not authorized to edit an IssueType");
            }

            // The repository is cast to IActivatable at call time; if it does not implement it,
            // the InvalidCastException is caught and reported as Error. The returned bool becomes
            // the response data.
            var result = await ((IActivatable)_issueTypesRepository).SetActiveStatus(issueTypeId, isActive, initiatingUser.Id);

            return response
                .AddInfo<Success>("IssueType status updated")
                .SetData(result);
        }
        catch (Exception e)
        {
            _logger.Error("A problem occurred while updating the IssueType status", e);
            response.AddInfo<Error>("A problem occurred while updating the IssueType status");
        }

        return response;
    }

    public async Task<ServiceLayerResponse> Delete(int issueTypeId, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse();

        try
        {
            // Only Id is set; the delete validator rejects 0 and any id that open issues still
            // reference.
            await response.AddValidationAsync(_deleteIssueTypeValidator, new ViewIssueType { Id = issueTypeId });
            if (response.IsSuccess)
            {
                var isAuthorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.IssueTypeDelete, initiatingUser);
                if (!isAuthorized)
                {
                    return response.AddInfo<Unauthorized>("User is not authorized to delete an IssueType");
                }

                // The issue type is deleted before its subtypes; if the subtype delete throws, the
                // issue type is already deleted and the caller sees Error.
                await _issueTypesRepository.Delete(issueTypeId, initiatingUser.Id);
                await _subTypesRepository.DeleteByIssueTypeId(issueTypeId, initiatingUser.Id);

                // On success, the response is returned with no Success info, unlike the other
                // methods.
                return response;
            }
        }
        catch (Exception e)
        {
            _logger.Error("A problem occurred while deleting the IssueType", e);
            response.AddInfo<Error>("A problem occurred while deleting the IssueType");
        }

        return response;
    }
}
