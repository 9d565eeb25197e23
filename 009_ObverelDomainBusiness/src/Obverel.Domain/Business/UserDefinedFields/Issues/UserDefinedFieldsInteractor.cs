/*
 * Handles searching, creating, updating, deleting and converting user defined field definitions.
 * Each public method checks the WriteRSRevLookupDefine claim, validates input with the injected
 * FluentValidation validators, passes writes to the orchestrator and reads rows back through the
 * repository's Search. Outcomes go back in service-layer response objects. Every method catches
 * exceptions, logs them and adds a Failure entry instead of rethrowing. Search and Update validate
 * before they authorize, while Create, CreateWithListItems, Delete and the conversion authorize
 * first. Create and Update search again for the saved row by its id, using a one-row page, so the
 * caller gets the stored view.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.UserDefinedFields.Issues.Interfaces;
using Obverel.Domain.Business.UserDefinedFields.Issues.Orchestrators.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined.Interfaces;
using Obverel.Domain.DataAccess.Repository.ReportWriter.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.UserDefinedFields;
using Obverel.Domain.Models.UserDefinedFields.Issue;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.UserDefinedFields.Issues;

public class UserDefinedFieldsInteractor : IUserDefinedFieldsInteractor
{
    private const string _entityDescriptor = "User Defined Field Definition";
    private readonly IUserDefinedFieldsRepository _userDefinedFieldsRepository;
    private readonly IValidator<AdvancedUserDefinedFieldRootFilter> _userDefinedFieldFilterValidator;
    private readonly IValidator<UserDefinedFieldBase> _userDefinedFieldBaseValidator;
    private readonly IValidator<UpdateUserDefinedField> _updateUserDefinedFieldValidator;
    private readonly IApplicationParameterInteractor _parameterInteractor;
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly IUserDefinedFieldOrchestrator _userDefinedFieldOrchestrator;
    private readonly IReportWriterRepository _reportWriterRepository;
    private readonly ILogger<UserDefinedFieldsInteractor> _logger;
private static readonly string _entityDescriptorPlural = $"{_entityDescriptor}s";

// <summary>
        /// Initializes a new instance of the <see cref="UserDefinedFieldsInteractor"/> class
        /// </summary>
public UserDefinedFieldsInteractor(IUserDefinedFieldsRepository userDefinedFieldsRepository, 
        IValidator<AdvancedUserDefinedFieldRootFilter> userDefinedFieldFilterValidator,
        IValidator<UserDefinedFieldBase> userDefinedFieldBaseValidator,
        IValidator<UpdateUserDefinedField> updateUserDefinedFieldValidator, 
        IClaimsAuthorizer claimsAuthorizer, 
        IUserDefinedFieldOrchestrator userDefinedFieldOrchestrator,
        IApplicationParameterInteractor parameterInteractor, 
        IReportWriterRepository reportWriterRepository, ILogger<UserDefinedFieldsInteractor> logger)
    {
        _userDefinedFieldsRepository = userDefinedFieldsRepository;
        _userDefinedFieldFilterValidator = userDefinedFieldFilterValidator;
        _userDefinedFieldBaseValidator = userDefinedFieldBaseValidator;
        _updateUserDefinedFieldValidator = updateUserDefinedFieldValidator;
        _claimsAuthorizer = claimsAuthorizer;
        _userDefinedFieldOrchestrator = userDefinedFieldOrchestrator;
        _parameterInteractor = parameterInteractor;
        _reportWriterRepository = reportWriterRepository;
        _logger = logger;
    }

    // <summary>
    /// Searches using the specified filters.
    /// </summary>
    /// <param name="rootFilter">The root filter used for searching for User Defined Field Definitions.</param>
    /// <param name="initiatingUser">The user conducting the search.</param>
public async Task<PagedServiceLayerResponse<ViewUserDefinedField>> Search(AdvancedUserDefinedFieldRootFilter rootFilter, IUserIds initiatingUser)
    {
// The response starts with an empty sequence as data, so a caller that fails validation or
// authorization still gets an empty list rather than null.
var response = new PagedServiceLayerResponse<ViewUserDefinedField>().SetData(new List<ViewUserDefinedField>().AsEnumerable());

        try
        {
            // Fills in default paging on the filter and records any validation errors on the
            // response, which clears IsSuccess.
            ValidateAdvancedUserDefinedFieldRootFilter(rootFilter, response);

            // When validation fails, control skips to the final return, which yields the
            // validation messages with the empty data.
            if (response.IsSuccess)
            {
                // Searching requires the same claim that the write operations in this class check.
                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.WriteRSRevLookupDefine, initiatingUser))
                {
                    return response.AddInfo<Unauthorized>($"User is not authorized to view a {_entityDescriptor}.");
                }

                var searchResult = await _userDefinedFieldsRepository.Search(rootFilter);

                // Paging details come from the repository's total count and the page number and
                // size already set on rootFilter.
                return response.SetData(searchResult).AddPagingInformation(searchResult.TotalItems, rootFilter);
            }
        }
        catch (Exception e)
        {
            // The exception is logged and swallowed, so the caller sees a Failure entry and the
            // data set at the start.
            LogAdapter.Error(_logger, $"A problem occurred while retrieving {_entityDescriptorPlural}.", e);
            response.AddInfo<Failure>($"A problem occurred while retrieving {_entityDescriptorPlural}.");
        }


        return response;
    }

    public async Task<ServiceLayerResponse<ViewUserDefinedField>> Create(UserDefinedFieldBase userDefinedFieldToInsert, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse<ViewUserDefinedField>();
        
        try
        {
            // Authorization runs before validation here, so an unauthorized caller never sees
            // validation messages.
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.WriteRSRevLookupDefine, initiatingUser))
            {
                return response.AddInfo<Unauthorized>($"User is not authorized to create a {_entityDescriptor}.");
            }

            await response.AddValidationAsync(_userDefinedFieldBaseValidator, userDefinedFieldToInsert);

            if (response.IsSuccess)
            {
                // The orchestrator returns the id of the new definition, which is used to read the
                // stored row back.
                var insertedUdfId = await _userDefinedFieldOrchestrator.Insert(userDefinedFieldToInsert, initiatingUser);

                // An exact id match on page 1 with size 1 fetches just the inserted definition in
                // its view shape.
                var result = await _userDefinedFieldsRepository.Search(new AdvancedUserDefinedFieldRootFilter
                {
                    PageSize = 1,
                    PageNumber = 1,
                    Filter = new UserDefinedFieldFilter
                    {
                        Id = new IntFilter
                        {
                            Type = IntMatchType.Equals,
                            Values = [insertedUdfId]
                        }
                    }
                });

                // Single throws unless exactly one row comes back, and the catch below turns that
                // into a Failure response.
                return response.SetData(result.Items.Single());
            }
        }
        catch (Exception e)
        {
            LogAdapter.Error(_logger, $"A problem occurred while creating a {_entityDescriptor}.", e);
            response.AddInfo<Failure>($"A problem occurred while creating a {_entityDescriptor}.");
        }

        return response;
    }

    // <summary>
        /// Creates a new User Defined Field Definition with List Items
        /// </summary>
        /// <param name="udfWithListItemsToInsert">User Defined Field Definition with List Items to insert</param>
        /// <param name="initiatingUser">The user performing the operation</param>
    public async Task<ServiceLayerResponse> CreateWithListItems(CreateUserDefinedFieldWithListItems udfWithListItemsToInsert, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse();

        try
        {
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.WriteRSRevLookupDefine, initiatingUser))
            {
                return response.AddInfo<Unauthorized>($"User is not authorized to create a {_entityDescriptor}.");
            }

            // Only List and MultiSelect pass; any other type, such as a plain text field, returns
            // a ValidationError before the base validator runs.
            if (udfWithListItemsToInsert.Udf.KeyId is not UdfType.List and not UdfType.MultiSelect)
            {
                return response.AddInfo<ValidationError>("User Defined Field can only be created with List Items for List or Multi-Select type User Defined Fields.");
            }

            // Only the Udf part of the request is validated here, with the same base validator
            // that Create uses.
            await response.AddValidationAsync(_userDefinedFieldBaseValidator, udfWithListItemsToInsert.Udf);

            if (response.IsSuccess)
            {
                var insertWithListItemsResponse = await _userDefinedFieldOrchestrator.InsertWithListItems(udfWithListItemsToInsert, initiatingUser);

                // The orchestrator's messages are copied into this response, so its errors or
                // failures reach the caller; on success no data is returned.
                response.AddInfo(insertWithListItemsResponse.Information);
            }
        }
        catch (Exception e)
        {
            LogAdapter.Error(_logger, $"A problem occurred while creating a {_entityDescriptor} with List Items.", e);
            response.AddInfo<Failure>($"A problem occurred while creating a {_entityDescriptor} with List Items.");
        }

        return response;
    }

    public async Task<ServiceLayerResponse<ViewUserDefinedField>> Update(UpdateUserDefinedField userDefinedFieldToUpdate, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse<ViewUserDefinedField>();
        
        try
        {
            // Validation runs before authorization here, so an invalid request reports its
            // validation errors even when the user lacks the claim.
            await response.AddValidationAsync(_updateUserDefinedFieldValidator, userDefinedFieldToUpdate);

            if (response.IsSuccess)
            {
                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.WriteRSRevLookupDefine, initiatingUser))
                {
                    return response.AddInfo<Unauthorized>($"User is not authorized to update a {_entityDescriptor}.");
                }

                // After the orchestrator applies the change, the row is read back by the update's
                // own Id to return its current view.
                await _userDefinedFieldOrchestrator.Update(userDefinedFieldToUpdate, initiatingUser);

                var result = await _userDefinedFieldsRepository.Search(new AdvancedUserDefinedFieldRootFilter
                {
                    PageSize = 1,
                    PageNumber = 1,
                    Filter = new UserDefinedFieldFilter
                    {
                        Id = new IntFilter
                        {
                            Type = IntMatchType.Equals,
                            Values = [userDefinedFieldToUpdate.Id]
                        }
                    }
                });

                return response.SetData(result.Items.Single());
            }
        }
        catch (Exception e)
        {
            LogAdapter.Error(_logger, $"A problem occurred while updating a {_entityDescriptor}.", e);
            response.AddInfo<Failure>($"A problem occurred while updating a {_entityDescriptor}.");
        }

        return response;
    }

    public async Task<ServiceLayerResponse> Delete(int id, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse();

        try
        {
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.WriteRSRevLookupDefine, initiatingUser))
            {
                return response.AddInfo<Unauthorized>($"User is not authorized to delete a {_entityDescriptor}.");
            }

            // The names are loaded into a list so that Any and string.Join below enumerate the
            // same results only once.
            var reportsUsingUdfAsFilter = (await _reportWriterRepository.GetReportNamesWithUserDefinedFieldAsFilter(id)).ToList();

            // Deletion is refused while any report uses this field as a filter.
            if (reportsUsingUdfAsFilter.Any())
            {
                // For example, reports named "A" and "B" produce "...referenced by the following
                // reports: A, B.".
                return response.AddInfo<ValidationError>($"The {_entityDescriptor} is referenced by the following reports: {string.Join(", ", reportsUsingUdfAsFilter)}.");
            }

            // On success the response carries no messages, and a caller reads that as success.
            await _userDefinedFieldOrchestrator.Delete(id, initiatingUser);
        }
        catch (Exception e)
        {
            LogAdapter.Error(_logger, $"A problem occurred while deleting a {_entityDescriptor}.", e);
            response.AddInfo<Failure>($"A problem occurred while deleting a {_entityDescriptor}.");
        }

        return response;
    }

    public async Task<ServiceLayerResponse> ConvertListUdfFromSingleToMultiSelect(int udFieldsId, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse();
        try
        {
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.WriteRSRevLookupDefine, initiatingUser))
            {
                return response.AddInfo<Unauthorized>($"User is not authorized to convert the {_entityDescriptor}.");
            }

            var result = await _userDefinedFieldsRepository.Search(new AdvancedUserDefinedFieldRootFilter
            {
                PageSize = 1,
                PageNumber = 1,
                Filter = new UserDefinedFieldFilter
                {
                    Id = new IntFilter
                    {
                        Type = IntMatchType.Equals,
                        Values = [udFieldsId]
                    }
                }
            });

            // The one-row page holds either the requested definition or nothing.
            var udf = result.Items;

            // An id that matches no definition returns a ValidationError, and the orchestrator is
            // not called.
            if (!udf.Any())
            {
                return response.AddInfo<ValidationError>("The UDF does not exist.");
            }

            // Only a single-select List type may be converted; MultiSelect and every other type
            // are rejected.
            if (udf.Single().KeyId != UdfType.List)
            {
                return response.AddInfo<ValidationError>("The UDF is not a list UDF.");
            }

            await _userDefinedFieldOrchestrator.ConvertSingleSelectToMultiSelect(udFieldsId, initiatingUser);
        }
        catch (Exception e)
        {
            LogAdapter.Error(_logger, $"A problem occurred while converting the list UDF from a single to a multi-select UDF.", e);
            response.AddInfo<Failure>($"A problem occurred while converting the list UDF from a single to a multi-select UDF.");
        }

        return response;
    }

    /// <summary>
    /// The generic constraint lets the paged response used by Search be passed in, because it is
    /// typed as a response over a sequence of views.
    /// </summary>
    private void ValidateAdvancedUserDefinedFieldRootFilter<T>(AdvancedUserDefinedFieldRootFilter rootFilter, T response) where T : ServiceLayerResponse<IEnumerable<ViewUserDefinedField>>
    {
        // The PageListSize application parameter, read as an int, is handed to
        // SetDefaultPagingIfNeeded. This changes rootFilter before validation, and Search later
        // passes the same object to the repository.
        rootFilter.SetDefaultPagingIfNeeded(_parameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("PageListSize"));
        // This runs synchronously, unlike the AddValidationAsync calls elsewhere, and adds any
        // errors straight onto the response passed in.
        response.AddValidation(_userDefinedFieldFilterValidator, rootFilter);
    }
}
