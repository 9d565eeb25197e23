/*
 * Service-layer operations for user-defined field list item definitions: search, create one or
 * many, update and delete. Each method checks the ManageUserDefinedFields claim, validates input
 * with FluentValidation validators and then calls the repository, or the orchestrator for delete.
 * Outcomes are reported on a response object instead of thrown: exceptions are caught, logged and
 * turned into a Failure info. Create and Update read the stored item back with an Iid-equality
 * Search, so callers receive the repository's view shape. Search differs in order, validating its
 * filter before it checks authorization.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.UserDefinedFields.Issues.ListItems.Interfaces;
using Obverel.Domain.Business.UserDefinedFields.Issues.Orchestrators.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.UserDefined.Issue.ListItems.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.UserDefinedFields.Issue.ListItems;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.UserDefinedFields.Issues.ListItems
{
    public class UdfListItemsInteractor : IUdfListItemsInteractor
	{
		private const string _entityDescriptor = "User-Defined Field List Item Definition";
		/// <summary>
		/// Derived by appending "s", giving "User-Defined Field List Item Definitions".
		/// </summary>
		private static readonly string _entityDescriptorPlural = $"{_entityDescriptor}s";

		private readonly IUdfListItemsRepository _udfListItemsRepository;
		private readonly IUdfListItemsOrchestrator _udfListItemsOrchestrator;

        private readonly IValidator<AdvancedUdfListItemRootFilter> _udfListItemFilterValidator;
        private readonly IApplicationParameterInteractor _parameterInteractor;

        private readonly IValidator<CreateUdfListItem> _createUdfListItemValidator;
        private readonly IValidator<IEnumerable<CreateUdfListItem>> _createUdfListItemListValidator;
        private readonly IValidator<UpdateUdfListItem> _updateUdfListItemValidator;

        private readonly IClaimsAuthorizer _claimsAuthorizer;
        /// <summary>
        /// Log entries are written under the UserDefinedFieldsInteractor category.
        /// </summary>
        private readonly ILogger<UserDefinedFieldsInteractor> _logger;

		public UdfListItemsInteractor(
			IUdfListItemsRepository udfListItemsRepository,
			IUdfListItemsOrchestrator udfListItemsOrchestrator,
			IValidator<AdvancedUdfListItemRootFilter> udfListItemFilterValidator,
			IValidator<CreateUdfListItem> createUdfListItemValidator,
			IValidator<IEnumerable<CreateUdfListItem>> createUdfListItemListValidator,
			IValidator<UpdateUdfListItem> updateUdfListItemValidator,
			IClaimsAuthorizer claimsAuthorizer,
			IApplicationParameterInteractor parameterInteractor,
			ILogger<UserDefinedFieldsInteractor> logger)
		{
			_udfListItemsRepository = udfListItemsRepository;
			_udfListItemsOrchestrator = udfListItemsOrchestrator;

            _udfListItemFilterValidator = udfListItemFilterValidator;
            _createUdfListItemValidator = createUdfListItemValidator;
			_createUdfListItemListValidator = createUdfListItemListValidator;
			_updateUdfListItemValidator = updateUdfListItemValidator;

            _claimsAuthorizer = claimsAuthorizer;
			_parameterInteractor = parameterInteractor;
			_logger = logger;
		}

		public async Task<PagedServiceLayerResponse<ViewUdfListItem>> Search(AdvancedUdfListItemRootFilter rootFilter, IUserIds initiatingUser)
		{
			// Data is preset to an empty sequence, so a failed validation, an unauthorized caller
			// or an exception still returns an empty list rather than null data.
			var response = new PagedServiceLayerResponse<ViewUdfListItem>().SetData(new List<ViewUdfListItem>().AsEnumerable());
			try
			{
				// Besides validating, this fills in default paging on rootFilter, and
				// AddPagingInformation later reads those values, so it must run first.
				ValidateAdvancedUdfListItemRootFilter(rootFilter, response);
				if (response.IsSuccess)
				{
					var canViewListItemDefinitions = await _claimsAuthorizer.Authorize(
						AuthorizationClaim.ManageUserDefinedFields,
						initiatingUser);

					// AddInfo returns the response itself, so this ends the call with no
					// repository access.
					if (!canViewListItemDefinitions)
						return response.AddInfo<Unauthorized>($"User is not authorized to view a {_entityDescriptor}.");

					var udfListItems = await _udfListItemsRepository.Search(rootFilter);
					return response
						.SetData(udfListItems)
						.AddPagingInformation(udfListItems.TotalItems, rootFilter);
				}
			}
			catch (Exception e)
			{
				_logger.Error($"A problem occurred while retrieving {_entityDescriptorPlural}.", e);
				response.AddInfo<Failure>($"A problem occurred while retrieving {_entityDescriptorPlural}.");
			}

			return response;
		}

		public async Task<ServiceLayerResponse<ViewUdfListItem>> Create(CreateUdfListItem udfListItem, IUserIds initiatingUser)
		{
			var response = new ServiceLayerResponse<ViewUdfListItem>();
			try
			{
                // Authorization is checked before validation, so an unauthorized caller gets no
                // validation messages.
                var canCreateListItemDefinitions = await _claimsAuthorizer.Authorize(
	                AuthorizationClaim.ManageUserDefinedFields,
	                initiatingUser);

                if (!canCreateListItemDefinitions)
	                return response.AddInfo<Unauthorized>($"User is not authorized to create a {_entityDescriptor}.");
                
                await response.AddValidationAsync(_createUdfListItemValidator, udfListItem);
				if (response.IsSuccess)
				{
					// The repository returns the new item's Iid, which is then used as an equality
					// filter to reload the created item.
					var iid = await _udfListItemsRepository.Create(udfListItem, initiatingUser.Id);
					// No paging is set on this filter, while Update sets page 1 with size 1.
					var udfListItems = await _udfListItemsRepository.Search(
						new AdvancedUdfListItemRootFilter
						{
							Filter = new UdfListItemFilter
							{
								Iid = new IntFilter
								{
									Type = IntMatchType.Equal,
									Values = [iid],
								}
							}
						});
					
					// Single throws if the search yields zero or several items; the catch then
					// reports Failure, though the create has already run. If Items is null, the
					// data is set to null.
					return response.SetData(udfListItems.Items?.Single());
				}
			}
			catch (Exception e)
			{
				_logger.Error($"A problem occurred while creating a {_entityDescriptor}.", e);
				return response.AddInfo<Failure>($"A problem occurred while creating a {_entityDescriptor}.");
			}

			return response;
		}

		public async Task<ServiceLayerResponse> CreateMany(IEnumerable<CreateUdfListItem> createListItems, IUserIds initiatingUser)
		{
			var response = new ServiceLayerResponse();
			try
            {
	            // The input is materialized once, so the validator and the repository enumerate
	            // the same items and a lazy source is not run twice.
	            createListItems = createListItems.ToList();

				var canCreateListItemDefinitions = await _claimsAuthorizer.Authorize(
					AuthorizationClaim.ManageUserDefinedFields,
					initiatingUser);

                if (!canCreateListItemDefinitions)
			        return response.AddInfo<Unauthorized>($"User is not authorized to create a {_entityDescriptor}.");

				await response.AddValidationAsync(_createUdfListItemListValidator, createListItems);
                // This checks only IsValidationError rather than IsSuccess. On success the
                // response carries no data, only the absence of errors.
                if (!response.IsValidationError)
                {
                    await _udfListItemsRepository.CreateMany(createListItems, initiatingUser.Id);
                    return response;
                }
            }
            catch (Exception e)
			{
				_logger.Error($"A problem occurred while creating a {_entityDescriptor}.", e);
				return response.AddInfo<Failure>($"A problem occurred while creating a {_entityDescriptor}.");
			}

			return response;
		}

		public async Task<ServiceLayerResponse<ViewUdfListItem>> Update(UpdateUdfListItem udfListItem, IUserIds initiatingUser)
		{
			var response = new ServiceLayerResponse<ViewUdfListItem>();
			try
			{
				var canUpdateListItemDefinitions = await _claimsAuthorizer.Authorize(
					AuthorizationClaim.ManageUserDefinedFields,
					initiatingUser);
				
				if (!canUpdateListItemDefinitions)
					return response.AddInfo<Unauthorized>($"User is not authorized to update a {_entityDescriptor}.");

				await response.AddValidationAsync(_updateUdfListItemValidator, udfListItem);
				if (response.IsSuccess)
				{
					// The item to change is identified by the Iid on the model; the same Iid is
					// then used to reload it.
					await _udfListItemsRepository.Update(udfListItem, initiatingUser.Id);
					var udfListItems = await _udfListItemsRepository.Search(new AdvancedUdfListItemRootFilter
					{
						PageNumber = 1,
						PageSize = 1,
						Filter = new UdfListItemFilter
						{
							Iid = new IntFilter
							{
								Type = IntMatchType.Equal,
								Values = [udfListItem.Iid],
							}
						}
					});

					// As in Create, Single throws on zero or several matches and the catch turns
					// that into Failure after the update has run.
					return response.SetData(udfListItems.Items?.Single());
				}
			}
			catch (Exception e)
			{
				_logger.Error($"A problem occurred while updating a {_entityDescriptor}.", e);
				return response.AddInfo<Failure>($"A problem occurred while updating a {_entityDescriptor}.");
			}

			return response;
		}

		public async Task<ServiceLayerResponse> Delete(int iid, IUserIds initiatingUser)
		{
			var response = new ServiceLayerResponse();
			try
			{
				var canDeleteListItemDefinitions = await _claimsAuthorizer.Authorize(
					AuthorizationClaim.ManageUserDefinedFields,
					initiatingUser);

				if (!canDeleteListItemDefinitions)
					return response.AddInfo<Unauthorized>($"User is not authorized to delete a {_entityDescriptor}.");

				// Delete goes through the orchestrator rather than straight to the repository, and
				// the iid is passed on without validation here.
				await _udfListItemsOrchestrator.Delete(iid, initiatingUser.Id);
				return response;
			}
			catch (Exception e)
			{
				_logger.Error($"A problem occurred while deleting a {_entityDescriptor}.", e);
				return response.AddInfo<Failure>($"A problem occurred while deleting a {_entityDescriptor}.");
			}
		}
		
		#region Private Methods
		/// <summary>
		/// The constraint lets Search pass its PagedServiceLayerResponse, so validation results are
		/// added to the caller's own response object.
		/// </summary>
		private void ValidateAdvancedUdfListItemRootFilter<T>(AdvancedUdfListItemRootFilter rootFilter, T response)
			where T : ServiceLayerResponse<IEnumerable<ViewUdfListItem>>
		{
			// The PageListSize application parameter, or 0 when it is absent, is passed as the
			// paging default.
			rootFilter.SetDefaultPagingIfNeeded(_parameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("PageListSize", 0, false));
			// Validation errors added here make IsSuccess false, so Search skips the authorization
			// check and the query.
			response.AddValidation(_udfListItemFilterValidator, rootFilter);
		}
		#endregion
	}
}
