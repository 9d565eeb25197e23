/*
 * Puts authorization and validation in front of organization and organization user-defined-field
 * (UDF) repository calls, and wraps each outcome in a service-layer response. Each public
 * operation checks a claim through the claims authorizer or a license permission, validates any
 * filter, calls the organization or user repository, and returns data, paging details, validation
 * errors, Unauthorized or Failure info. The four UDF list-item permission checks share one private
 * helper. That helper maps a list id from 8 to 12 onto a slot in four parallel claim arrays. The
 * methods that use try/catch log exceptions and return a fresh Failure response instead of
 * throwing.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.FluentValidationUtilities;
using Obverel.Domain.Business.Organizations.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Business.UserDefinedFields;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.UserDefinedFields;
using Obverel.Domain.Models.User;
using Obverel.Domain.Business.Licensing.Interfaces;
using static Obverel.Domain.Licensing.Common.Infrastructure.LicensingPermissions;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Organizations;

/// <summary>
/// Serves as the organization interactor and also answers the UDF list-item permission questions
/// declared by IUserDefinedFieldsPermissions, so other code can ask for permissions without running
/// an operation.
/// </summary>
public class OrganizationInteractor : IOrganizationInteractor, IUserDefinedFieldsPermissions
{
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly IOrganizationRepository _organizationRepository;
    private readonly IUserRepository _userRepository;
    private readonly ILogger<OrganizationInteractor> _logger;
    private readonly IApplicationParameterInteractor _applicationParameterInteractor;
    private readonly IValidator<OrganizationFilter> _organizationValidator;
    private readonly IValidator<ListUdfOptionFilter> _listUdfOptionFilterValidator;
    private readonly IValidator<Models.User.UserFilter> _userValidator;
    private readonly IApplicationLicenseInteractor _licenseInteractor;

    #region Configure User Defined List Fields

    /// <summary>
    /// The slots are positional: slot 0 serves list id 8 and slot 4 serves list id 12. All four
    /// arrays must keep the same order and length, or a list id would resolve to another list's
    /// claim.
    /// </summary>
    private readonly AuthorizationClaim[] _udfListItemAddClaims =
    {
        AuthorizationClaim.UserDefinedOrganizationListItemAddGeneralUser, // 454
        AuthorizationClaim.UserDefinedOrganizationListItemAddDepartmentUser, // 458
        AuthorizationClaim.UserDefinedOrganizationListItemAddUser3, // 462
        AuthorizationClaim.UserDefinedOrganizationListItemAddUser4, // 466
        AuthorizationClaim.UserDefinedOrganizationListItemAddUser5, // 470
    };

    /// <summary>
    /// Edit claims, indexed by list id minus 8 in the same order as the add claims.
    /// </summary>
    private readonly AuthorizationClaim[] _udfListItemEditClaims =
    {
        AuthorizationClaim.UserDefinedOrganizationListItemEditGeneralUser, // 455
        AuthorizationClaim.UserDefinedOrganizationListItemEditDepartmentUser, // 460
        AuthorizationClaim.UserDefinedOrganizationListItemEditUser3, // 464
        AuthorizationClaim.UserDefinedOrganizationListItemEditUser4, // 468
        AuthorizationClaim.UserDefinedOrganizationListItemEditUser5, // 472
    };

    /// <summary>
    /// Delete claims, using the same positional mapping from list id minus 8.
    /// </summary>
    private readonly AuthorizationClaim[] _udfListItemDeleteClaims =
    {
        AuthorizationClaim.UserDefinedOrganizationListItemDeleteGeneralUser, // 456
        AuthorizationClaim.UserDefinedOrganizationListItemDeleteDepartmentUser, // 459
        AuthorizationClaim.UserDefinedOrganizationListItemDeleteUser3, // 463
        AuthorizationClaim.UserDefinedOrganizationListItemDeleteUser4, // 467
        AuthorizationClaim.UserDefinedOrganizationListItemDeleteUser5, // 471
    };

    /// <summary>
    /// Read claims. Besides the list permission check, these also gate reading a single UDF
    /// definition and paging its options.
    /// </summary>
    private readonly AuthorizationClaim[] _udfListItemListClaims =
    {
        AuthorizationClaim.UserDefinedOrganizationListItemReadGeneralUser, // 453
        AuthorizationClaim.UserDefinedOrganizationListItemReadDepartmentUser, // 457
        AuthorizationClaim.UserDefinedOrganizationListItemReadUser3, // 461
        AuthorizationClaim.UserDefinedOrganizationListItemReadUser4, // 465
        AuthorizationClaim.UserDefinedOrganizationListItemReadUser5, // 469
    };

    #endregion

    /// <summary>
    /// Dependencies arrive by injection. The ones wrapped in null-coalescing throws fail at
    /// construction with ArgumentNullException, not on first use.
    /// </summary>
    public OrganizationInteractor(
        IOrganizationRepository organizationRepository,
        IUserRepository userRepository,
        IClaimsAuthorizer claimsAuthorizer,
        ILogger<OrganizationInteractor> logger,
        IApplicationParameterInteractor applicationParameterInteractor,
        IValidator<OrganizationFilter> organizationValidator,
        IValidator<ListUdfOptionFilter> listUdfOptionFilterValidator,
        IValidator<Models.User.UserFilter> userValidator,
        IApplicationLicenseInteractor licenseInteractor)
    {
        this._organizationRepository = organizationRepository;
        _userRepository = userRepository ?? throw new ArgumentNullException(nameof(userRepository));
        _claimsAuthorizer = claimsAuthorizer ?? throw new ArgumentNullException(nameof(claimsAuthorizer));
        _logger = logger;
        _applicationParameterInteractor = applicationParameterInteractor ?? throw new ArgumentNullException(nameof(applicationParameterInteractor));
        _organizationValidator = organizationValidator ?? throw new ArgumentNullException(nameof(organizationValidator));
        _listUdfOptionFilterValidator = listUdfOptionFilterValidator;
        _userValidator = userValidator ?? throw new ArgumentNullException(nameof(userValidator));
        _licenseInteractor = licenseInteractor ?? throw new ArgumentNullException(nameof(licenseInteractor));
    }

    # region UDF List Item Permissions
    /// <summary>
    /// Picks the claim for one action and list from the given array, then asks the claims
    /// authorizer. Any list id outside 8 to 12 yields false without consulting the authorizer.
    /// </summary>
    private async Task<bool> IsUserAuthorizedToPerformActionAgainstUdfListItem(AuthorizationClaim[] udfListActionClaims, IUserIds user, int udfListId)
    {
        // This range check keeps the index below within the five-element arrays. Callers therefore
        // get a plain "not permitted" for an unknown list instead of an exception.
        if (udfListId < 8 || udfListId > 12)
        {
            return false;
        }

        // Worked example: udfListId 10 gives index 2, which is the User3 claim in whichever action
        // array was passed.
        var claim = udfListActionClaims[udfListId - 8];
        return await _claimsAuthorizer.Authorize(claim, user);
    }

    /// <summary>
    /// Each of the four public checks below differs only in which claim array it hands to the
    /// shared helper.
    /// </summary>
    public async Task<bool> DoesUserHavePermissionToAddUdfListItems(IUserIds user, int udfListId)
    {
        return await IsUserAuthorizedToPerformActionAgainstUdfListItem(_udfListItemAddClaims, user, udfListId);
    }

    public async Task<bool> DoesUserHavePermissionToEditUdfListItems(IUserIds user, int udfListId)
    {
        return await IsUserAuthorizedToPerformActionAgainstUdfListItem(_udfListItemEditClaims, user, udfListId);
    }

    public async Task<bool> DoesUserHavePermissionToDeleteUdfListItems(IUserIds user, int udfListId)
    {
        return await IsUserAuthorizedToPerformActionAgainstUdfListItem(_udfListItemDeleteClaims, user, udfListId);
    }

    public async Task<bool> DoesUserHavePermissionToListUdfListItems(IUserIds user, int udfListId)
    {
        return await IsUserAuthorizedToPerformActionAgainstUdfListItem(_udfListItemListClaims, user, udfListId);
    }
    #endregion

    #region Get

    /// <summary>
    /// Returns id/name pairs for a dropdown. The repository query is chosen by who is asking, and
    /// the optional partial name is passed through as the search text.
    /// </summary>
    public async Task<IEnumerable<ComboBoxItem>> GetOrganizationsForFilterableDropdown(string? partialOrganizationName, string? submitterUserId, string? initiatingUserId)
    {
        /*
         * If the submitter user is set (guest submitting a request) ignore the initiating user.
         * If the submitter user is not set (authenticated user making a request), use the initiating user.
         */

        IEnumerable<ExistingOrganization> allPossibleOrganizations;
        
        // A non-blank submitter id takes precedence; the initiating user's license permission is
        // not checked at all on this path.
        if (!string.IsNullOrWhiteSpace(submitterUserId))
        {
            allPossibleOrganizations = await this._organizationRepository.GetOrganizationMembershipsForUser(submitterUserId, partialOrganizationName);
        }
        else if (this._licenseInteractor.DoesUserHavePermission(initiatingUserId, UserPermissions.ViewAssociatedOrganizations))
        {
            // Holders of the ViewAssociatedOrganizations license permission get the broader set of
            // organizations they can view, not just the ones they belong to.
            allPossibleOrganizations = await this._organizationRepository.GetViewableOrganizationsForUser(initiatingUserId, partialOrganizationName);
        }
        else
        {
            // Without that permission the initiating user sees only their own memberships.
            allPossibleOrganizations = await this._organizationRepository.GetOrganizationMembershipsForUser(initiatingUserId, partialOrganizationName);
        }

        // Select is deferred, so the projection to ComboBoxItem runs when the caller enumerates
        // the result.
        return allPossibleOrganizations.Select(o => new ComboBoxItem(o.Id, o.Name));
    }

    /// <summary>
    /// Not async: it returns the repository task directly, so repository exceptions reach the
    /// caller unwrapped. Users with the UserIsAdmin license permission go through the admin variant
    /// of the same query.
    /// </summary>
    public Task<FilteredOrganizationIdsAndNamesWithUnfilteredTotal> GetFilteredOrganizationsIdAndNameWithExclusions(string? partialOrganizationName, IEnumerable<int>? organizationIdsToExclude, string userId)
    {
        if (this._licenseInteractor.DoesUserHavePermission(userId, UserPermissions.UserIsAdmin))
        {
            return this._organizationRepository.GetFilteredOrganizationsIdAndNameWithExclusionsAsUserAdmin(partialOrganizationName, organizationIdsToExclude, userId);
        }
        return this._organizationRepository.GetFilteredOrganizationsIdAndNameWithExclusions(partialOrganizationName, organizationIdsToExclude, userId);
    }

    public async Task<ServiceLayerResponse<UdfDefinition>> GetUserDefinedFieldDefinitionWithoutListOptions(int udfListId, IUserIds initiatingUser)
    {
        try
        {
            // The response is seeded with an empty definition, so an Unauthorized result still
            // carries non-null data.
            var response = new ServiceLayerResponse<UdfDefinition>().SetData(new UdfDefinition());

            // Reading one definition needs the same per-list read claim that gates listing that
            // list's options.
            if (!await _claimsAuthorizer.Authorize(_udfListItemListClaims[udfListId - 8], initiatingUser))
            {
                return response.AddInfo<Unauthorized>("You are not authorized to view user defined organization fields.");
            };

            var udfDefinition = await _organizationRepository.GetUserDefinedFieldDefinitionWithoutListOptions(udfListId);

            return response.SetData(udfDefinition);
        }
        catch (Exception ex)
        {
            _logger.Error(ex.Message, ex);
            // The catch builds a new response rather than reusing the partly built one, and it
            // again supplies an empty definition as data.
            return new ServiceLayerResponse<UdfDefinition>().AddInfo<Failure>("Something went wrong.").SetData(new UdfDefinition());
        }
    }

    /// <summary>
    /// Validates the filter, checks the list id range, checks the per-list read claim, and only
    /// then fetches one page of options.
    /// </summary>
    public async Task<PagedServiceLayerResponse<ListUdfOption>> GetPagedUserDefinedFieldListOptions(int udfListId, ListUdfOptionFilter filter, IUserIds initiatingUser)
    {
        try
        {
            var response = new PagedServiceLayerResponse<ListUdfOption>().SetData(Enumerable.Empty<ListUdfOption>());
            // Default paging is applied before validation, so the validator sees the values that
            // will actually be used. The size comes from the PageListSize application parameter,
            // with 0 as the fallback.
            filter.SetDefaultPagingIfNeeded(this._applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("PageListSize", 0));

            // Validation runs first. An invalid filter returns validation errors even when the
            // user would not be authorized.
            await response.AddValidationAsync(_listUdfOptionFilterValidator, filter);
            if (response.IsValidationError)
            {
                return response;
            }

            // Unlike the permission helper, an out-of-range list id here is reported as a Failure
            // with a message rather than as Unauthorized.
            if (udfListId < 8 || udfListId > 12)
            {
                return response.AddInfo<Failure>("Invalid UDF List Id");
            }

            if (!await _claimsAuthorizer.Authorize(_udfListItemListClaims[udfListId - 8], initiatingUser))
            {
                return response.AddInfo<Unauthorized>("You are not authorized to view user defined organization fields.");
            };

            var paged = await _organizationRepository.GetPagedUserDefinedFieldListOptions(udfListId, filter);
            // Paging details combine the repository's total count with the filter's page settings.
            return response.SetData(paged.Items).AddPagingInformation(paged.TotalItems, filter);
        }
        catch (Exception ex)
        {
            _logger.Error(ex.Message, ex);
            return new PagedServiceLayerResponse<ListUdfOption>().SetData(new List<ListUdfOption>()).AddInfo<Failure>("Something went wrong.");
        }
    }

    /// <summary>
    /// Definitions for all organization UDFs are gated by one application-wide claim, not by the
    /// per-list claims.
    /// </summary>
    public async Task<ServiceLayerResponse<IEnumerable<UdfDefinition>>> GetUserDefinedFieldDefinitions(IUserIds initiatingUser)
    {
        try
        {
            var response = new ServiceLayerResponse<IEnumerable<UdfDefinition>>().SetData(Enumerable.Empty<UdfDefinition>());

            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.ApplicationRetrieveOrganizationUserDefinedFieldDefinitions, initiatingUser))
            {
                return response.AddInfo<Unauthorized>("You are not authorized to view user defined organization fields.");
            }

            var udfDefinitions = await _organizationRepository.GetUdfDefinitions();

            return response.SetData(udfDefinitions);
        }
        catch (Exception ex)
        {
            _logger.Error(ex.Message, ex);
            return new ServiceLayerResponse<IEnumerable<UdfDefinition>>().AddInfo<Failure>("Something went wrong.").SetData(new List<UdfDefinition>());
        }
    }
    #endregion

    #region Edit
    /// <summary>
    /// New options need the add claim and existing options need the edit claim; a mixed batch needs
    /// both. An empty batch triggers neither check and goes straight to the repository.
    /// </summary>
    public async Task<ServiceLayerResponse<IEnumerable<ListUdfOption>>> SaveListUserDefinedFieldOptions(int udfListId, IEnumerable<ListUdfOption> udfListOptions, IUserIds initiatingUser)
    {
        try
        {
            var response = new ServiceLayerResponse<IEnumerable<ListUdfOption>>();

            // The input is materialized once, so the two Any passes and the repository call all
            // see the same items and the source is enumerated only once.
            var udfListOptionsList = udfListOptions.ToList();

            // An Id above 0 marks an existing option being edited, and an Id of 0 marks a new one.
            // For example, ids {0, 5} require both the add and the edit permission.
            var anyEdits = udfListOptionsList.Any((o) => o.Id > 0);
            // The add check comes first, so a user lacking both permissions gets the add message.
            if (udfListOptionsList.Any((o) => o.Id == 0) && !await this.DoesUserHavePermissionToAddUdfListItems(initiatingUser, udfListId))
            {
                return response.AddInfo<Unauthorized>("You are not authorized to add options to organization user defined list fields.");
            }

            if (anyEdits && !await this.DoesUserHavePermissionToEditUdfListItems(initiatingUser, udfListId))
            {
                return response.AddInfo<Unauthorized>("You are not authorized to edit options on organization user defined list fields.");
            }

            // The initiating user's Id is passed to the repository along with the options, which
            // is the whole list materialized above.
            var result = await _organizationRepository.SaveListUserDefinedFieldOptions(udfListId, udfListOptionsList, initiatingUser.Id);

            return response.SetData(result);
        }
        catch (Exception ex)
        {
            _logger.Error(ex.Message, ex);
            return new ServiceLayerResponse<IEnumerable<ListUdfOption>>().AddInfo<Failure>("Something went wrong.").SetData(new List<ListUdfOption>());
        }
    }

    /// <summary>
    /// Deletes one option from one list after checking the per-list delete claim.
    /// </summary>
    public async Task<ServiceLayerResponse<bool>> DeleteListUserDefinedFieldOption(int udfListId, int udfListOptionId, IUserIds initiatingUser)
    {
        try
        {
            // An unknown list id fails the helper's range check, so it also surfaces here as
            // Unauthorized.
            if (!await DoesUserHavePermissionToDeleteUdfListItems(initiatingUser, udfListId))
            {
                return new ServiceLayerResponse<bool>().AddInfo<Unauthorized>("You are not authorized to delete options from organization user defined list fields.");
            }

            // The repository's boolean result is returned as the data as it is; false is not
            // turned into an error message.
            var result = await _organizationRepository.DeleteListUserDefinedFieldOption(udfListId, udfListOptionId);

            return new ServiceLayerResponse<bool>().SetData(result);
        }
        catch (Exception ex)
        {
            _logger.Error(ex.Message, ex);
            return new ServiceLayerResponse<bool>().AddInfo<Failure>("Something went wrong.").SetData(false);
        }
    }
    #endregion

    #region Functions
    /// <summary>
    /// Returns one page of organizations: paging defaults, then validation, then the
    /// ApplicationViewOrganizations claim, then the repository query.
    /// </summary>
    public async Task<PagedServiceLayerResponse<ExistingOrganization>> Get(OrganizationFilter filter, IUserIds user)
    {
        try
        {
            var response = new PagedServiceLayerResponse<ExistingOrganization>().SetData(Enumerable.Empty<ExistingOrganization>());
            // Default paging is applied before validation, as for UDF options, so an unset page
            // size falls back to the PageListSize parameter.
            filter.SetDefaultPagingIfNeeded(this._applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("PageListSize", 0));

            await response.AddValidationAsync(_organizationValidator, filter);
            if (response.IsValidationError)
            {
                return response;
            }

            // Authorization runs only after the filter has passed validation.
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.ApplicationViewOrganizations, user))
            {
                return response.AddInfo<Unauthorized>("You do not have permission to view organizations.");
            };

            // SetData and AddPagingInformation change the existing response in place, which is why
            // it is returned afterwards.
            var paged = await _organizationRepository.GetPaged(filter);
            response.SetData(paged.Items).AddPagingInformation(paged.TotalItems, filter);
            return response;
        }
        catch (Exception ex)
        {
            _logger.Error(ex.Message, ex);
            return new PagedServiceLayerResponse<ExistingOrganization>().SetData(new List<ExistingOrganization>()).AddInfo<Failure>("Something went wrong.");
        }
    }
    #endregion

    #region Members
    /// <summary>
    /// Here the claim is checked before validation, the reverse of Get. No default paging is
    /// applied, so the filter's own paging values are validated and used as given.
    /// </summary>
    public async Task<PagedServiceLayerResponse<OrganizationMemberListAll>> GetMembers(int organizationId, Models.User.UserFilter filter, IUserIds user)
    {
        try
        {
            // When authorization fails, control leaves the try block and reaches the Unauthorized
            // return at the end of the method.
            if (await _claimsAuthorizer.Authorize(AuthorizationClaim.ApplicationViewOrganizationMembers, user))
            {
                // The user filter validator is called directly, not through AddValidationAsync,
                // and its result is converted below.
                var validation = await _userValidator.ValidateAsync(filter);

                if (validation.IsValid)
                {
                    var paged = await _userRepository.GetOrganizationMembers(organizationId, filter);
                    return new PagedServiceLayerResponse<OrganizationMemberListAll>().SetData(paged.Items).AddPagingInformation(paged.TotalItems, filter);
                }
                // ToValidationErrors turns the FluentValidation result into the response's
                // validation info.
                return new PagedServiceLayerResponse<OrganizationMemberListAll>().AddInfo(validation.ToValidationErrors());
            }
        }
        catch (Exception ex)
        {
            // The exception message itself is returned as the Failure text, not a generic message.
            _logger.Error(ex.Message, ex);
            return new PagedServiceLayerResponse<OrganizationMemberListAll>().AddInfo<Failure>(ex.Message);
        }

        // Reached only when the claims authorizer returned false for viewing members.
        return new PagedServiceLayerResponse<OrganizationMemberListAll>().AddInfo<Unauthorized>("User is not authorized to view organization members.");
    }

    /// <summary>
    /// Lists users outside the organization, with the same authorize-then-validate flow as
    /// GetMembers.
    /// </summary>
    public async Task<PagedServiceLayerResponse<OrganizationMemberListAll>> GetNonMembers(int organizationId, Models.User.UserFilter filter, IUserIds user)
    {
        try
        {
            // This listing is gated by the add-members claim, not the view-members claim.
            if (await _claimsAuthorizer.Authorize(AuthorizationClaim.ApplicationAddOrganizationMembers, user))
            {
                var validation = await _userValidator.ValidateAsync(filter);

                if (validation.IsValid)
                {
                    var paged = await _userRepository.GetNonMembersOfOrganization(organizationId, filter);
                    return new PagedServiceLayerResponse<OrganizationMemberListAll>().SetData(paged.Items).AddPagingInformation(paged.TotalItems, filter);
                }
                return new PagedServiceLayerResponse<OrganizationMemberListAll>().AddInfo(validation.ToValidationErrors());
            }
        }
        catch (Exception ex)
        {
            _logger.Error(ex.Message, ex);
            return new PagedServiceLayerResponse<OrganizationMemberListAll>().AddInfo<Failure>(ex.Message);
        }

        // Reached only when the add-members claim was denied; validation and repository errors
        // return earlier.
        return new PagedServiceLayerResponse<OrganizationMemberListAll>().AddInfo<Unauthorized>("User is not authorized to add organization members.");
    }
    #endregion
}
