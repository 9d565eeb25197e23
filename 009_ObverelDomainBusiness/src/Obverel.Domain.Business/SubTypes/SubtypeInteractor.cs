/*
 * Handles create, search, update and delete for subtypes at four levels. Each method reads the
 * cached feature state first and returns a Conflict info if the requested level is switched off.
 * It then checks the matching claim through the authorizer, validates input where there is a
 * validator, and finally calls the subtype repository. Create and Update read the saved row back
 * through the repository's Search, using a single-value Iid filter, so the caller gets a full
 * ViewSubtype. Any exception is logged and returned as an Error info rather than thrown.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Subtypes.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Subtypes.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.IssueTypes;
using Obverel.Domain.Models.Subtypes;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Subtypes;

public class SubtypeInteractor : ISubtypeInteractor
{
    private readonly ILogger<SubtypeInteractor> _logger;
    /// <summary>
    /// Used only by Search, to get the default page size when the filter has no paging.
    /// </summary>
    private readonly IApplicationParameterInteractor _parameterInteractor;
    private readonly IValidator<CreateSubType> _baseSubtypeValidator;
    private readonly IValidator<UpdateSubtype> _updateSubtypeValidator;
    private readonly IValidator<SubtypeFilter> _subtypeFilterValidator;
    private readonly IClaimsAuthorizer _authorizer;
    private readonly ISubtypeRepository _subtypesRepository;
    /// <summary>
    /// Supplies the per-level enabled flags that gate every public method.
    /// </summary>
    private readonly ICachedParametersRepository _cachedParametersRepository;

    public SubtypeInteractor(ILogger<SubtypeInteractor> logger,
                             IApplicationParameterInteractor parameterInteractor,
                             IValidator<CreateSubType> baseValidator,
                             IValidator<UpdateSubtype> updateValidator,
                             IValidator<SubtypeFilter> subtypeFilterValidator,
                             ICachedParametersRepository cachedParametersRepository,
                             IClaimsAuthorizer authorizer,
                             ISubtypeRepository subtypesRepository)
    {
        _logger = logger;
        _parameterInteractor = parameterInteractor;
        _baseSubtypeValidator = baseValidator;
        _updateSubtypeValidator = updateValidator;
        _subtypeFilterValidator = subtypeFilterValidator;
        _cachedParametersRepository = cachedParametersRepository;
        _authorizer = authorizer;
        _subtypesRepository = subtypesRepository;
    }

    /// <summary>
    /// Returns the created subtype's view, or an info with no data: Conflict for a disabled level,
    /// Unauthorized, validation failures, or Error.
    /// </summary>
    public async Task<ServiceLayerResponse<ViewSubtype>> Create(CreateSubType subtype, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse<ViewSubtype>();

        try
        {
            // Read on each call rather than once in the constructor, so every request sees the
            // flag values the cache currently holds.
            var applicationFeatureState = await _cachedParametersRepository.GetApplicationFeatureState();
            // Check if the Subtypes and IssueTypes elements should appear at all via Application Parameter
            switch (subtype.Level)
            {
                // A level that matches none of these cases skips the gate entirely; for Create,
                // the validator's IsInEnum rule rejects undefined values afterwards.
                case SubtypeLevel.Subtype1:
                    if (!applicationFeatureState.IsSubTypes1Enabled)
                    {
                        return response.AddInfo<Conflict>("Subtype1 is disabled");
                    }

                    break;
                case SubtypeLevel.Subtype2:
                    if (!applicationFeatureState.IsSubTypes2Enabled)
                    {
                        return response.AddInfo<Conflict>("Subtype2 is disabled");
                    }

                    break;
                case SubtypeLevel.Subtype3:
                    if (!applicationFeatureState.IsSubTypes3Enabled)
                    {
                        return response.AddInfo<Conflict>("Subtype3 is disabled");
                    }

                    break;
                case SubtypeLevel.Subtype4:
                    if (!applicationFeatureState.IsSubTypes4Enabled)
                    {
                        return response.AddInfo<Conflict>("Subtype4 is disabled");
                    }

                    break;
            }

            // Authorization runs before validation, so a caller without the claim gets
            // Unauthorized even for invalid input, and the validator's repository lookups are not
            // run for that caller.
            if (!await _authorizer.Authorize(AuthorizationClaim.Subtypes_Create, initiatingUser))
            {
                return response.AddInfo<Unauthorized>("User is not authorized to create a Subtype");
            }

            // The validator also queries the repository for name uniqueness and for the parent's
            // existence; if any rule fails, IsSuccess is false and nothing is written.
            await response.AddValidationAsync(_baseSubtypeValidator, subtype);
            if (!response.IsSuccess)
            {
                return response;
            }

            // The repository returns the new row's integer key, which is the only link used to
            // read the row back.
            int subtypeKey      = await _subtypesRepository.Create(subtype, initiatingUser.Id);
            // For example, key 42 becomes an IsAnyOf filter with Values {42}, searched at the same
            // level the subtype was created in.
            var subtypeResponse = await _subtypesRepository.Search(new SubtypeRootFilter { Filter = new SubtypeFilter { Iid = new IntFilter { Type = IntMatchType.IsAnyOf, Values = new List<int> { subtypeKey } } } }, subtype.Level);

            // Single throws if the read-back returns zero rows or more than one. The catch below
            // then reports an Error even though the create call has already returned.
            return response.SetData(subtypeResponse.Items.Single()).AddInfo<Success>("Subtype Created");
        }
        catch (Exception e)
        {
            // Logs the full exception, while the caller only receives the generic message.
            LogAdapter.Error(_logger, "A problem has occurred while saving the Subtype", e);
            response.AddInfo<Error>("A problem has occurred while saving the Subtype");
        }

        return response;
    }

    /// <summary>
    /// Returns a page of subtypes at the given level, gated the same way as Create but using the
    /// read claim.
    /// </summary>
    public async Task<PagedServiceLayerResponse<ViewSubtype>> Search(SubtypeRootFilter filter, SubtypeLevel level, IUserIds initiatingUser)
    {
        // Starts with an empty list, so every early return carries empty data rather than null.
        var response = new PagedServiceLayerResponse<ViewSubtype>().SetData(new List<ViewSubtype>());

        try
        {
            var applicationFeatureState = await _cachedParametersRepository.GetApplicationFeatureState();
            // Check if the Subtypes and IssueTypes elements should appear at all via Application Parameter
            switch (level)
            {
                case SubtypeLevel.Subtype1:
                    if (!applicationFeatureState.IsSubTypes1Enabled)
                    {
                        return response.AddInfo<Conflict>("Subtype1 is disabled");
                    }

                    break;
                case SubtypeLevel.Subtype2:
                    if (!applicationFeatureState.IsSubTypes2Enabled)
                    {
                        return response.AddInfo<Conflict>("Subtype2 is disabled");
                    }

                    break;
                case SubtypeLevel.Subtype3:
                    if (!applicationFeatureState.IsSubTypes3Enabled)
                    {
                        return response.AddInfo<Conflict>("Subtype3 is disabled");
                    }

                    break;
                case SubtypeLevel.Subtype4:
                    if (!applicationFeatureState.IsSubTypes4Enabled)
                    {
                        return response.AddInfo<Conflict>("Subtype4 is disabled");
                    }

                    break;
            }

            if (!await _authorizer.Authorize(AuthorizationClaim.Subtypes_Read, initiatingUser))
            {
                return response.AddInfo<Unauthorized>("User is not authorized to view a Subtype");
            }

            // Fills paging from the "PageListSize" application parameter only when the filter
            // lacks it, before the search uses the filter.
            filter.SetDefaultPagingIfNeeded(_parameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("PageListSize"));
            // Only the inner Filter is validated; the root object and its paging are not passed to
            // the validator.
            await response.AddValidationAsync(_subtypeFilterValidator, filter.Filter);
            if (!response.IsSuccess)
            {
                return response;
            }

            // The level is passed separately from the filter, so the same filter shape serves all
            // four levels.
            var results = await _subtypesRepository.Search(filter, level);

            // The total count comes from the repository, and the page position comes from the
            // filter after defaults were applied.
            return response.SetData(results.Items).AddPagingInformation(results.TotalItems, filter);
        }
        catch (Exception e)
        {
            LogAdapter.Error(_logger, "A problem occurred while trying to view the Subtype", e);
            response.AddInfo<Error>("A problem occurred while trying to view the Subtype");
        }

        return response;
    }

    /// <summary>
    /// Unlike Create and Search, Update runs validation before authorization, so an unauthorized
    /// caller with invalid input sees validation failures rather than Unauthorized.
    /// </summary>
    public async Task<ServiceLayerResponse<ViewSubtype>> Update(UpdateSubtype updateSubtype, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse<ViewSubtype>();

        try
        {
            var applicationFeatureState = await _cachedParametersRepository.GetApplicationFeatureState();
            // Check if the Subtypes and IssueTypes elements should appear at all via Application Parameter
            switch (updateSubtype.Level)
            {
                case SubtypeLevel.Subtype1:
                    if (!applicationFeatureState.IsSubTypes1Enabled)
                    {
                        return response.AddInfo<Conflict>("Subtype1 is disabled");
                    }

                    break;
                case SubtypeLevel.Subtype2:
                    if (!applicationFeatureState.IsSubTypes2Enabled)
                    {
                        return response.AddInfo<Conflict>("Subtype2 is disabled");
                    }

                    break;
                case SubtypeLevel.Subtype3:
                    if (!applicationFeatureState.IsSubTypes3Enabled)
                    {
                        return response.AddInfo<Conflict>("Subtype3 is disabled");
                    }

                    break;
                case SubtypeLevel.Subtype4:
                    if (!applicationFeatureState.IsSubTypes4Enabled)
                    {
                        return response.AddInfo<Conflict>("Subtype4 is disabled");
                    }

                    break;
            }

            await response.AddValidationAsync(_updateSubtypeValidator, updateSubtype);
            if (!response.IsSuccess)
            {
                return response;
            }

            // Checked only after validation has passed; a failure returns before any write.
            if (!await _authorizer.Authorize(AuthorizationClaim.Subtypes_Update, initiatingUser))
            {
                return response.AddInfo<Unauthorized>("User is not authorized to update a Subtype");
            }

            await _subtypesRepository.Update(updateSubtype, initiatingUser.Id);
            // Reads the row back by the caller-supplied Id at the caller-supplied level.
            var subtypeResponse = await _subtypesRepository.Search(new SubtypeRootFilter { Filter = new SubtypeFilter { Iid = new IntFilter { Type = IntMatchType.IsAnyOf, Values = new List<int> { updateSubtype.Id } } } }, updateSubtype.Level);
            // First throws when no row matches, for example when the Id does not exist at that
            // level. The catch then turns this into an Error response.
            var subtype         = subtypeResponse.Items.First();

            return response.SetData(subtype).AddInfo<Success>("Subtype Updated");
        }
        catch (Exception e)
        {
            LogAdapter.Error(_logger, "A problem has occurred while trying to update the Subtype", e);
            response.AddInfo<Error>("A problem has occurred while trying to update the Subtype");
        }

        return response;
    }

    /// <summary>
    /// Takes no validator: only the feature gate and the delete claim stand between the caller and
    /// the repository delete.
    /// </summary>
    public async Task<ServiceLayerResponse> Delete(int id, SubtypeLevel level, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse();

        try
        {
            var applicationFeatureState = await _cachedParametersRepository.GetApplicationFeatureState();
            // Check if the Subtypes and IssueTypes elements should appear at all via Application Parameter
            switch (level)
            {
                case SubtypeLevel.Subtype1:
                    if (!applicationFeatureState.IsSubTypes1Enabled)
                    {
                        return response.AddInfo<Conflict>("Subtype1 is disabled");
                    }

                    break;
                case SubtypeLevel.Subtype2:
                    if (!applicationFeatureState.IsSubTypes2Enabled)
                    {
                        return response.AddInfo<Conflict>("Subtype2 is disabled");
                    }

                    break;
                case SubtypeLevel.Subtype3:
                    if (!applicationFeatureState.IsSubTypes3Enabled)
                    {
                        return response.AddInfo<Conflict>("Subtype3 is disabled");
                    }

                    break;
                case SubtypeLevel.Subtype4:
                    if (!applicationFeatureState.IsSubTypes4Enabled)
                    {
                        return response.AddInfo<Conflict>("Subtype4 is disabled");
                    }

                    break;
            }

            // Every failed feature check returns directly, so this branch is reached only with no
            // info added yet.
            if (response.IsSuccess)
            {
                if (!await _authorizer.Authorize(AuthorizationClaim.Subtypes_Delete, initiatingUser))
                {
                    return response.AddInfo<Unauthorized>("User is not authorized to delete a subtype");
                }
            }

            // The level is passed so the repository can target the right level. On success the
            // response carries no Success info, unlike Create and Update.
            await _subtypesRepository.Delete(id, level, initiatingUser.Id);
        }
        catch (Exception e)
        {
            LogAdapter.Error(_logger, "A problem occurred while trying to delete the Subtype", e);
            response.AddInfo<Error>("A problem occurred while trying to delete the Subtype");
        }

        // Reached both after a completed delete and after the catch has added an Error.
        return response;
    }
}
