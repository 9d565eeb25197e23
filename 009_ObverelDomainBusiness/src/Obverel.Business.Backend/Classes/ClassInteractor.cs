/*
 * Serves the class operations of the service layer: listing active classes, paged search, create,
 * update, active-status toggle and delete. Each operation except the active list reads the cached
 * feature state first and returns a Conflict message when classes are disabled, then checks the
 * matching authorization claim before touching the class repository. Search, create and update run
 * their injected FluentValidation validator before that claim check. Create and update then
 * re-read the saved row through the repository search so the caller gets its stored view.
 * Exceptions inside these operations are logged and turned into a generic Error message in the
 * response instead of propagating.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Classes.Interfaces;
using Obverel.Domain.Business.Common.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Classes.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Classes;
using Obverel.Domain.Models.Filters.FieldFilters;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Classes
{
    public class ClassInteractor : IClassInteractor, IActiveToggle
    {
        private readonly IClassRepository _classRepository;
        private readonly IClaimsAuthorizer _claimsAuthorizer;
        private readonly ILogger<ClassInteractor> _logger;
        /// <summary>
        /// Validates create requests in Create; its failures are reported before any authorization
        /// check runs.
        /// </summary>
        private readonly IValidator<CreateClass> _issueClassBaseValidator;
        private readonly IValidator<UpdateClass> _updateClassValidator;
        private readonly IApplicationParameterInteractor _applicationParameterInteractor;
        /// <summary>
        /// Supplies the feature state that gates every operation here except RetrieveActiveClasses.
        /// </summary>
        private readonly ICachedParametersRepository _cachedParametersRepository;
        private readonly IValidator<ClassFilter> _issueClassFilterValidator;

        public ClassInteractor(IClassRepository classRepository
            , IClaimsAuthorizer claimsAuthorizer
            , ILogger<ClassInteractor> logger
            , IValidator<CreateClass> issueClassBaseValidator
            , IValidator<UpdateClass> updateClassValidator
            , IValidator<ClassFilter> issueClassFilterValidator
            , IApplicationParameterInteractor parameterInteractor
            , ICachedParametersRepository cachedParametersRepository)
        {
            _classRepository = classRepository;
            _claimsAuthorizer = claimsAuthorizer;
            _logger = logger;
            _issueClassBaseValidator = issueClassBaseValidator;
            _updateClassValidator = updateClassValidator;
            _issueClassFilterValidator = issueClassFilterValidator;
            _applicationParameterInteractor = parameterInteractor;
            _cachedParametersRepository = cachedParametersRepository;
        }

        /// <summary>
        /// Unlike the other operations, this checks neither the feature flag nor a claim.
        /// </summary>
        public async Task<IEnumerable<ViewClass>> RetrieveActiveClasses()
        {
            // Any exception from the repository is swallowed without logging and an empty sequence
            // comes back, so an empty result may mean either no active classes or a failed read.
            try
            {
                return await _classRepository.GetActiveClasses();
            }
            catch
            {
                return [];
            }

        }

        public async Task<PagedServiceLayerResponse<ViewClass>> Search(
            ClassRootFilter filter
            , IUserIds initiatingUser)
        {
            // Starts with an empty data list so every early exit (disabled, invalid filter,
            // unauthorized or caught error) still hands the caller an empty collection rather than
            // null.
            PagedServiceLayerResponse<ViewClass> response = new PagedServiceLayerResponse<ViewClass>().SetData([]);

            try
            {
                var appFlags = await _cachedParametersRepository.GetApplicationFeatureState();

                 if (!appFlags.IsClassesEnabled)
                {
                    return response.AddInfo<Conflict>("Classes are disabled");
                }

                //set default paging (if needed) for this call using the PageListSize app param if it is available, otherwise 0
                var defaultPagingSize = _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("PageListSize", 0, false);
                // The same filter object later goes to the repository and to AddPagingInformation,
                // so any paging default set here applies both to the query and to the page details
                // reported back.
                filter.SetDefaultPagingIfNeeded(defaultPagingSize);

                //perform validation on the filter itself.
                await response.AddValidationAsync(_issueClassFilterValidator, filter.Filter);

                // Only the inner field filter was validated, and validation runs before
                // authorization, so an invalid filter is reported as validation failures even to a
                // user without the ViewClass claim.
                if (response.IsSuccess)
                {
                        if(await _claimsAuthorizer.Authorize(AuthorizationClaim.ViewClass, initiatingUser) == false)
                        {
                            return response.AddInfo<Unauthorized>("User is not authorized to view Classes");
                        }

                    // The repository returns one page of items plus the total match count, and
                    // that total, not the page length, feeds the paging information.
                    Paged<ViewClass> UnionCated = await _classRepository.Search(filter);
                    return response.SetData(UnionCated.Items).AddPagingInformation(UnionCated.TotalItems, filter);
                }
            }
            catch (Exception ex)
            {
                // Logs the exception but returns a fixed message, so exception details stay out of
                // the response.
                LogAdapter.Error(_logger, $"A problem occurred while viewing Classes", ex);
                response.AddInfo<Error>("A problem occurred while viewing Classes");
            }
            return response;
        }

        public async Task<ServiceLayerResponse<ViewClass>> Create(CreateClass issueClass, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse<ViewClass>();

            try
            {
                var appFlags = await _cachedParametersRepository.GetApplicationFeatureState();

                 if (!appFlags.IsClassesEnabled)
                {
                    return response.AddInfo<Conflict>("Classes are disabled");
                }

                await response.AddValidationAsync(_issueClassBaseValidator, issueClass);

                if (response.IsSuccess)
                {
                    if(await _claimsAuthorizer.Authorize(AuthorizationClaim.CreateClass, initiatingUser) == false)
                    {
                        return response.AddInfo<Unauthorized>("User is not authorized to create a Class");
                    }
                    // The repository returns the new id, which the follow-up exact-id search uses
                    // to fetch the stored row in its view shape.
                    var id = await _classRepository.Create(issueClass, initiatingUser.Id);
                    var result = await _classRepository.Search(new ClassRootFilter { Filter = new ClassFilter
                    {
                        Id = new IntFilter
                        {
                            Type = IntMatchType.ExactlyMatches,
                            Values = [id],
                        }
                    }});

                    // Single throws if the exact-id search finds zero or several rows; the catch
                    // then reports an Error even though the class is already stored.
                    return response.SetData(result.Items.Single()).AddInfo<Success>("Issue Class Added");
                }
            }
            catch (Exception ex)
            {
                LogAdapter.Error(_logger, $"A problem occurred while saving the Class", ex);
                response.AddInfo<Error>("A problem occurred while saving the Class");
            }

            return response;
        }

        public async Task<ServiceLayerResponse<ViewClass>> Update(UpdateClass existingClass, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse<ViewClass>();

            try
            {
                var appFlags = await _cachedParametersRepository.GetApplicationFeatureState();

                 if (!appFlags.IsClassesEnabled)
                {
                    return response.AddInfo<Conflict>("Classes are disabled");
                }

                await response.AddValidationAsync(_updateClassValidator, existingClass);

                if (response.IsSuccess)
                {
                    if(await _claimsAuthorizer.Authorize(AuthorizationClaim.UpdateClass, initiatingUser) == false)
                    {
                        return response.AddInfo<Unauthorized>("User is not authorized to update a Class");
                    }

                    // The update result itself is not used; the row is read back by id below.
                    await _classRepository.Update(existingClass, initiatingUser.Id);

                    var result = await _classRepository.Search(new ClassRootFilter { Filter = new ClassFilter
                    {
                        Id = new IntFilter
                        {
                            Type = IntMatchType.ExactlyMatches,
                            Values = [existingClass.Id],
                        }
                    }});

                    // First throws when no row matches the id, which the catch turns into an Error
                    // response; any extra rows are ignored.
                    var queryResult = result.Items.First();
                    
                    return response.SetData(queryResult).AddInfo<Success>("Class Updated");
                }
            }
            catch (Exception ex)
            {
                LogAdapter.Error(_logger, $"A problem occurred while updating the Class", ex);
                response.AddInfo<Error>("A problem occurred while updating the Class");
            }

            return response;
        }

        public async Task<ServiceLayerResponse<bool>> SetActiveStatus(int id , bool isActive, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse<bool>();
            try
            {
                var appFlags = await _cachedParametersRepository.GetApplicationFeatureState();

                 if (!appFlags.IsClassesEnabled)
                {
                    return response.AddInfo<Conflict>("Classes are disabled");
                }

                // No validation runs here: after the flag and claim checks the id goes straight to
                // the repository, and the claim is the same UpdateClass claim that Update
                // requires.
                if(await _claimsAuthorizer.Authorize(AuthorizationClaim.UpdateClass, initiatingUser) == false)
                {
                    return response.AddInfo<Unauthorized>("User is not authorized to update a Class");
                }

                var result = await _classRepository.SetActiveStatus(id, isActive, initiatingUser.Id);

                // The repository's boolean becomes the response data, and the Success message is
                // added whatever that value is.
                return response.AddInfo<Success>("Class status updated").SetData(result);
            }
            catch(Exception ex)
            {
                LogAdapter.Error(_logger, $"A problem occurred while updating the Class", ex);
                response.AddInfo<Error>("A problem occurred while updating the Class");
            }

            return response;
        }

        public async Task<ServiceLayerResponse> Delete(int issueClassId, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse();

            try
            {
                var appFlags = await _cachedParametersRepository.GetApplicationFeatureState();

                 if (!appFlags.IsClassesEnabled)
                {
                    return response.AddInfo<Conflict>("Classes are disabled");
                }

                if(await _claimsAuthorizer.Authorize(AuthorizationClaim.DeleteClass, initiatingUser) == false)
                {
                    return response.AddInfo<Unauthorized>("User is not authorized to delete a Class");
                }

                // The id is not validated, and on success the response carries no info message,
                // unlike the other writes, which add a Success message.
                await _classRepository.Delete(issueClassId, initiatingUser.Id);

                return response;
            }
            catch (Exception ex)
            {
                LogAdapter.Error(_logger, $"A problem occurred while deleting the Class", ex);
                response.AddInfo<Error>("A problem occurred while deleting the Class");
            }

            return response;
        }
    }
}
