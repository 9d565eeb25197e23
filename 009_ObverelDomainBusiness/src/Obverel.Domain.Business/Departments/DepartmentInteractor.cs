/*
 * Creates, updates, deletes and searches departments, and reports each outcome through info
 * entries (Conflict, Unauthorized, Success or Error) on a ServiceLayerResponse. Every operation
 * reads the cached application feature state and stops with Conflict when departments are
 * disabled. Each also checks a PLATFORM_LOCATIONS claim for the initiating user. Create and Update
 * validate before authorizing, write through the repository, then re-read the row with an Id
 * search so the response carries the stored view. Exceptions are logged and turned into an error
 * response rather than rethrown.
 */
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Departments.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Department;
using Obverel.Domain.Models.Filters.FieldFilters;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Departments
{
    public class DepartmentInteractor : IDepartmentInteractor
    {
        private readonly IDepartmentRepository _departmentRepository;
        private readonly IClaimsAuthorizer _claimsAuthorizer;
        private readonly ICachedParametersRepository _cachedParametersRepository;
        private readonly FluentValidation.IValidator<DepartmentFilter> _filterValidator;
        private readonly FluentValidation.IValidator<CreateDepartment> _createDepartmentValidator;
        private readonly FluentValidation.IValidator<UpdateDepartment> _updateDepartmentValidator;
        private readonly ILogger<DepartmentInteractor> _logger;

        public DepartmentInteractor(
            IDepartmentRepository departmentRepository,
            IClaimsAuthorizer claimsAuthorizer,
            ICachedParametersRepository cachedParametersRepository,
            FluentValidation.IValidator<DepartmentFilter> filterValidator,
            FluentValidation.IValidator<CreateDepartment> createDepartmentValidator,
            FluentValidation.IValidator<UpdateDepartment> updateDepartmentValidator,
            ILogger<DepartmentInteractor> logger)
        {
            _departmentRepository = departmentRepository;
            _claimsAuthorizer = claimsAuthorizer;
            _cachedParametersRepository = cachedParametersRepository;
            _filterValidator = filterValidator; 
            _createDepartmentValidator = createDepartmentValidator;
            _updateDepartmentValidator = updateDepartmentValidator;
            _logger = logger;
        }

        public async Task<ServiceLayerResponse<ViewDepartment>> Create(
            CreateDepartment department,
            IUserIds initiatingUserId)
        {
            var response = new ServiceLayerResponse<ViewDepartment>();

            try
            {
                var applicationFeatureState = await _cachedParametersRepository.GetApplicationFeatureState();

                // The feature check comes before validation and authorization, so a disabled
                // feature returns Conflict even to users without the claim.
                if (!applicationFeatureState.IsDepartmentsEnabled)
                {
                    return response.AddInfo<Conflict>("Departments are disabled");
                }

                // Validation runs before the claim check, so an unauthorized caller still gets
                // validation messages, and any repository lookups inside the validator still run.
                await response.AddValidationAsync(_createDepartmentValidator, department);

                // This branch runs only when validation added no failures; otherwise the
                // validation messages leave through the final return.
                if (response.IsSuccess)
                {
                    if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.PLATFORM_LOCATIONS_ADD, initiatingUserId))
                    {
                        return response.AddInfo<Unauthorized>("User is not authorized to create a Department");
                    }

                    // The id returned here is the only link used to fetch the saved view.
                    int id = await _departmentRepository.Create(department, initiatingUserId.Id);

                    // The row is re-read through Search with a single-value Id filter instead of
                    // mapping the input, so the response holds what the repository returns.
                    var savedDepartment = await _departmentRepository.Search(new DepartmentFilter
                    {
                        Id = new IntFilter
                        {
                            Type = IntMatchType.Any,
                            Values = [id]
                        }
                    });

                    // Single throws if the search finds no row or several. The catch then reports
                    // Error even though the department was already stored.
                    return response.SetData(savedDepartment.Items.Single())
                                   .AddInfo<Success>("Department added");
                }
            }
            catch (Exception ex)
            {
                // The exception goes to the log, while the caller sees only the generic message.
                LogAdapter.Error(_logger, "A problem occurred while saving the Department", ex);
                response.AddInfo<Error>("A problem occurred while saving the Department");
            }

            return response;
        }

        public async Task<ServiceLayerResponse<ViewDepartment>> Update(
            UpdateDepartment existingDepartment,
            IUserIds initiatingUserId)
        {
            var response = new ServiceLayerResponse<ViewDepartment>();

            try
            {
                var applicationFeatureState = await _cachedParametersRepository.GetApplicationFeatureState();

                if (!applicationFeatureState.IsDepartmentsEnabled)
                {
                    return response.AddInfo<Conflict>("Departments are disabled");
                }

                await response.AddValidationAsync(_updateDepartmentValidator, existingDepartment);

                if (response.IsSuccess)
                {
                    // Editing needs the EDIT claim; Create, Delete and Search use ADD, DELETE and
                    // VIEW.
                    if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.PLATFORM_LOCATIONS_EDIT, initiatingUserId))
                    {
                        return response.AddInfo<Unauthorized>("User is not authorized to update a Department");
                    }

                    // Update returns nothing, so the follow-up search uses the Id from the
                    // request.
                    await _departmentRepository.Update(existingDepartment, initiatingUserId.Id);

                    var savedDepartment = await _departmentRepository.Search(new DepartmentFilter
                    {
                        Id = new IntFilter
                        {
                            Type = IntMatchType.Any,
                            Values = [existingDepartment.Id]
                        }
                    });

                    return response.SetData(savedDepartment.Items.Single())
                                   .AddInfo<Success>("Department updated");
                }
            }
            catch (Exception ex)
            {
                LogAdapter.Error(_logger, "A problem occurred while updating the Department", ex);
                response.AddInfo<Error>("A problem occurred while updating the Department");
            }

            return response;
        }

        public async Task<ServiceLayerResponse> Delete(int id, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse();
            
            try
            {
                var applicationFeatureState = await _cachedParametersRepository.GetApplicationFeatureState();

                if (!applicationFeatureState.IsDepartmentsEnabled)
                {
                    return response.AddInfo<Conflict>("Departments are disabled");
                }

                // No validator runs for delete; whatever the repository throws is logged and
                // becomes an Error response.
                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.PLATFORM_LOCATIONS_DELETE, initiatingUser))
                {
                    return response.AddInfo<Unauthorized>("User is not authorized to delete a Department");
                }

                await _departmentRepository.Delete(id, initiatingUser.Id);

                return response.AddInfo<Success>("Department deleted");
            }
            catch (Exception ex)
            {
                LogAdapter.Error(_logger, "A problem occurred while deleting the Department", ex);
                response.AddInfo<Error>("A problem occurred while deleting the Department");
            }

            return response;
        }

        public async Task<PagedServiceLayerResponse<ViewDepartment>> Search(DepartmentFilter filter, IUserIds initiatingUser)
        {
            var response = new PagedServiceLayerResponse<ViewDepartment>();

            try
            {
                // Search checks the claim before the feature flag, the reverse of the other
                // methods, so a user without VIEW gets Unauthorized even when departments are
                // disabled.
                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.PLATFORM_LOCATIONS_VIEW, initiatingUser))
                {
                    return response.AddInfo<Unauthorized>("You do not have permission to view Departments");
                }

                var applicationFeatureState = await _cachedParametersRepository.GetApplicationFeatureState();

                if (!applicationFeatureState.IsDepartmentsEnabled)
                {
                    return response.AddInfo<Conflict>("Departments are disabled");
                }

                // Paging is filled from the configured ListSize before validation, so the
                // validator and the repository see the same page values.
                filter.SetDefaultPagingIfNeeded(applicationFeatureState.ListSize);
                response.AddValidation(_filterValidator, filter);

                if (response.HasErrors)
                {
                    return response;
                }

                var searchResults = await _departmentRepository.Search(filter);

                // The total match count goes to AddPagingInformation together with the filter,
                // whose paging was set above.
                return response.SetData(searchResults.Items)
                               .AddPagingInformation(searchResults.TotalItems, filter);
            }
            catch (Exception ex)
            {
                LogAdapter.Error(_logger, ex.Message, ex);
                // Unlike the other methods, this one logs ex.Message and lets HandleException
                // build the returned response.
                return response.HandleException(ex);
            }
        }
    }
}
