/*
 * Handles search, create, update and delete for solutions; each returns a response object whose
 * info entries (Unauthorized, Success, Error or validation results) tell the caller what happened.
 * Create and Update validate their input, check a per-action claim and write through the
 * repository. They then read the row back through the repository's Search with an Id filter, so
 * the caller receives a ViewSolution. Search fills paging defaults from the PageListSize parameter
 * before it validates and queries. Delete has no validator and checks only its claim. Exceptions
 * are logged through LogAdapter and reported as Error entries.
 */
using System;
using System.Threading.Tasks;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Solutions.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Solutions.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Solutions;
using Microsoft.Extensions.Logging;
using FluentValidation;
using Obverel.Domain.Models.Filters.FieldFilters;
using System.Collections.Generic;
using System.Linq;

namespace Obverel.Domain.Business.Solutions;

public class SolutionInteractor : ISolutionInteractor
{
	private readonly ILogger<SolutionInteractor> _logger;
        /// <summary>
        /// Each validator serves one operation: the base validator checks Create input, the update
        /// validator checks Update input, and the filter validator checks the inner Filter of a
        /// Search.
        /// </summary>
        private readonly IValidator<SolutionBase> _solutionBaseValidator;
        private readonly IValidator<UpdateSolution> _updateSolutionValidator;
        private readonly IValidator<SolutionFilter> _solutionFilterValidator;
	private readonly IClaimsAuthorizer _claimsAuthorizer;
	private readonly ISolutionRepository _solutionRepository;
        private readonly IApplicationParameterInteractor _parameterInteractor;

	public SolutionInteractor(
		ILogger<SolutionInteractor> logger,
                IValidator<SolutionBase> solutionBaseValidator,
                IValidator<UpdateSolution> updateSolutionValidator,
                IValidator<SolutionFilter> solutionFilterValidator,
		IClaimsAuthorizer claimsAuthorizer,
		ISolutionRepository solutionRepository,
		IApplicationParameterInteractor parameterInteractor)
	{
		_logger = logger;
                _solutionBaseValidator = solutionBaseValidator;
                _updateSolutionValidator = updateSolutionValidator;
                _solutionFilterValidator = solutionFilterValidator;
		_claimsAuthorizer = claimsAuthorizer;
		_solutionRepository = solutionRepository;
		_parameterInteractor = parameterInteractor;
	}

        public async Task<PagedServiceLayerResponse<ViewSolution>> Search(
		SolutionRootFilter filter,
		IUserIds initiatingUser)
        {
            var response = new PagedServiceLayerResponse<ViewSolution>();

            try
            {
                // Paging values on the root filter are set from the PageListSize application
                // parameter, read as an Int32 or its default. This happens before the repository
                // Search call, which receives the same filter object.
                filter.SetDefaultPagingIfNeeded(_parameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("PageListSize"));

                // Only the inner Filter is validated, not the root object. If validation fails,
                // the authorization and search steps are skipped and the final return sends back
                // the validation results with no data.
                await response.AddValidationAsync(_solutionFilterValidator, filter.Filter);

                if (response.IsSuccess)
                {
                    // Validation runs before the claim check. A caller without ViewSolutions who
                    // sends an invalid filter therefore gets validation results, not Unauthorized.
                    if (!(await _claimsAuthorizer.Authorize(AuthorizationClaim.ViewSolutions, initiatingUser)))
                    {
                        return response.AddInfo<Unauthorized>("User is not authorized to view a Solution");
                    }

			var data = await _solutionRepository.Search(filter);

                        // Only the returned page of Items becomes Data. TotalItems and the filter
                        // are both handed to AddPagingInformation so the response can describe
                        // paging alongside that page.
                        return response.SetData(data.Items)
				.AddPagingInformation(data.TotalItems, filter);
                }
            }
            catch (Exception ex)
            {
                LogAdapter.Error(_logger, "A problem occurred while viewing the Solution", ex);
                response.AddInfo<Error>("A problem occurred while viewing the Solution");
            }

            return response;
        }
        
	public async Task<ServiceLayerResponse<ViewSolution>> Create(SolutionBase solution, IUserIds initiatingUser)
		{
			var response = new ServiceLayerResponse<ViewSolution>();

			try
			{
				await response.AddValidationAsync(_solutionBaseValidator, solution);

				if (response.IsSuccess)
				{
					if (!(await _claimsAuthorizer.Authorize(AuthorizationClaim.CreateSolution, initiatingUser)))
					{
						return response.AddInfo<Unauthorized>("User is not authorized to create a Solution");
					}

					// The id returned by the repository is the only link to the new row. It is
					// used below to build a one-value In filter for the read-back.
					var id = await _solutionRepository.Create(solution, initiatingUser.Id);

					//Re-get because we can't easily map Create to View objects.
					var filter = new SolutionRootFilter
					{
						Filter = new SolutionFilter
						{
							Id = new IntFilter { Type = IntMatchType.In, Values = new List<int> { id } }
						}
					};

					var data = await _solutionRepository.Search(filter);

					// Single needs exactly one match. If the read-back finds zero rows or several,
					// Single throws, and the catch reports an Error even though the create call
					// has already completed.
					return response.SetData(data.Items.Single())
						.AddInfo<Success>("Solution Created");
				}
			}
			catch (Exception ex)
			{
				LogAdapter.Error(_logger, "A problem occurred while creating the Solution", ex);
				response.AddInfo<Error>("A problem occurred while creating the Solution");
			}

			return response;
		}

		public async Task<ServiceLayerResponse<ViewSolution>> Update(UpdateSolution updateSolution, IUserIds initiatingUser)
		{
			var response = new ServiceLayerResponse<ViewSolution>();

			try
			{
				await response.AddValidationAsync(_updateSolutionValidator, updateSolution);

				if (response.IsSuccess)
				{
					if (!(await _claimsAuthorizer.Authorize(AuthorizationClaim.UpdateSolution, initiatingUser)))
					{
						return response.AddInfo<Unauthorized>("User is not authorized to update a Solution");
					}

					// Update returns nothing, so the read-back filter is built from
					// updateSolution.Id instead.
					await _solutionRepository.Update(updateSolution, initiatingUser.Id);

					//Re-get because we can't easily map Update to View objects.
					var filter = new SolutionRootFilter
					{
						Filter = new SolutionFilter
						{
							Id = new IntFilter { Type = IntMatchType.In, Values = new List<int> { updateSolution.Id } }
						}
					};

					var data = await _solutionRepository.Search(filter);

					// As in Create, the read-back must yield exactly one row. Otherwise Single
					// throws after the update has run, and the response carries an Error.
					return response.SetData(data.Items.Single())
						.AddInfo<Success>("Solution Updated");
				}
			}
			catch (Exception ex)
			{
				LogAdapter.Error(_logger, "A problem occurred while updating the Solution", ex);
				response.AddInfo<Error>("A problem occurred while updating the Solution");
			}

			return response;
		}

		public async Task<ServiceLayerResponse> Delete(int id, IUserIds initiatingUser)
		{
			var response = new ServiceLayerResponse();

			try
			{
				if (response.IsSuccess)
				{
					// The DeleteSolution claim is the only check before the repository deletes by
					// id. No validator is applied to the id.
					if (!(await _claimsAuthorizer.Authorize(AuthorizationClaim.DeleteSolution, initiatingUser)))
					{
						return response.AddInfo<Unauthorized>("User is not authorized to delete a Solution");
					}

					await _solutionRepository.Delete(id, initiatingUser.Id);

					return response.AddInfo<Success>("Solution Deleted");
				}
			}
			catch (Exception ex)
			{
				// Exceptions from the claim check and from the repository delete both end up here
				// as one Error entry.
				LogAdapter.Error(_logger, "A problem occurred while deleting the Solution", ex);
				response.AddInfo<Error>("A problem occurred while deleting the Solution");
			}

			return response;
		}
	
}
