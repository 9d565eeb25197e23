/*
 * Coordinates search, create, update and delete of severities, using FluentValidation validators,
 * a claims authorizer and the severity repository. Each method first validates its input where a
 * validator exists and then checks the severity claim for that action. Only after both pass does
 * it call the repository, so invalid input is reported before authorization is considered. After a
 * create or update, the record is fetched again with an exact-match id search, and that stored
 * view is returned. Exceptions are logged and converted into a generic Error message on the
 * response; they are never rethrown to the caller.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.SLA.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.SLA.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.SLA.Severities;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.SLA
{
    public class SeverityInteractor : ISeverityInteractor
    {
        private readonly ILogger<SeverityInteractor> _logger;
        /// <summary>
        /// Despite its name, this validator checks CreateSeverity input, and it is used only by
        /// Create.
        /// </summary>
        private readonly IValidator<CreateSeverity> _severityBaseValidator;
        private readonly IValidator<UpdateSeverity> _updateSeverityValidator;
        private readonly IValidator<SeverityFilter> _severityFilterValidator;
        private readonly IClaimsAuthorizer _claimsAuthorizer;
        private readonly ISeverityRepository _severityRepository;
        /// <summary>
        /// Read only in Search, where it supplies the PageListSize default for requests that omit
        /// paging.
        /// </summary>
        private readonly IApplicationParameterInteractor _parameterInteractor;

        public SeverityInteractor(ILogger<SeverityInteractor> logger,
            IValidator<CreateSeverity> severityBaseValidator,
            IValidator<UpdateSeverity> updateSeverityValidator,
            IValidator<SeverityFilter> severityFilterValidator,
            IClaimsAuthorizer claimsAuthorizer,
            ISeverityRepository severityRepository,
            IApplicationParameterInteractor parameterInteractor)
        {
            _logger = logger;
            _severityBaseValidator = severityBaseValidator;
            _claimsAuthorizer = claimsAuthorizer;
            _severityRepository = severityRepository;
            _updateSeverityValidator = updateSeverityValidator;
            _parameterInteractor = parameterInteractor;
            _severityFilterValidator = severityFilterValidator;
        }
        public async Task<PagedServiceLayerResponse<Models.SLA.Severities.ViewSeverity>> Search(SeverityRootFilter filter, IUserIds initiatingUser)
        {
            var response = new PagedServiceLayerResponse<Models.SLA.Severities.ViewSeverity>();
            try
            {
                // Defaults are applied before validation, and only filter.Filter is validated.
                // Page number and size are therefore not checked by this validator.
                filter.SetDefaultPagingIfNeeded(_parameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("PageListSize"));
                await response.AddValidationAsync(_severityFilterValidator, filter.Filter);
                if (response.IsSuccess)
                {
                    // Authorization is checked only after the filter passes validation, so an
                    // unauthorized caller with a bad filter sees validation messages rather than
                    // Unauthorized.
                    if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.SeverityView, initiatingUser))
                        return response.AddInfo<Unauthorized>("User is not authorized to view a Severity");

                    var severity = await _severityRepository.Search(filter);
                    // The page of rows and the repository's TotalItems are combined with the
                    // filter's paging to fill in the paging details on the response.
                    return response.SetData(severity.Items).AddPagingInformation(severity.TotalItems, filter);
                }
            }
            catch (Exception e)
            {
                _logger.Error("A problem occurred while viewing the Severity", e);
                response.AddInfo<Error>("A problem occurred while viewing the Severity");
            }
            return response;
        }
        public async Task<ServiceLayerResponse<Models.SLA.Severities.ViewSeverity>> Create(CreateSeverity severity, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse<Models.SLA.Severities.ViewSeverity>();
            try
            {
                await response.AddValidationAsync(_severityBaseValidator, severity);
                if (response.IsSuccess)
                {
                    if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.SeverityCreate, initiatingUser))
                        return response.AddInfo<Unauthorized>("User is not authorized to create a Severity");
                    // Create returns the new id, which is then used for an exact-match search. The
                    // initiating user's id is passed along with the write.
                    var severityId = await _severityRepository.Create(severity, initiatingUser.Id);

                    var newSeverity = await _severityRepository.Search(new SeverityRootFilter
                    {
                        Filter = new SeverityFilter
                        {
                            Id = new()
                            {
                                Type = Models.Filters.FieldFilters.IntMatchType.Equals,
                                Values = [severityId]

                            }
                        }
                    });
                    // Single throws when the id search returns zero rows or several. The catch
                    // below turns that into an Error, even though the severity has already been
                    // written.
                    return response.SetData(newSeverity.Items.Single()).AddInfo<Success>("Severity Created");
                }
            }
            catch (Exception e)
            {
                _logger.Error("A problem occurred while saving the Severity", e);
                response.AddInfo<Error>("A problem occurred while saving the Severity");
            }
            return response;
        }
        public async Task<ServiceLayerResponse<Models.SLA.Severities.ViewSeverity>> Update(UpdateSeverity UpdateSeverity, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse<Models.SLA.Severities.ViewSeverity>();
            try
            {
                // The parameter shares its name with its type UpdateSeverity. Every reference
                // below is to the instance.
                await response.AddValidationAsync(_updateSeverityValidator, UpdateSeverity);

                if (response.IsSuccess)
                {
                    if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.SeverityUpdate, initiatingUser))
                        return response.AddInfo<Unauthorized>("User is not authorized to update a Severity");
                    // Nothing is returned from the update, so the record is reloaded by the Id on
                    // the input to build the response.
                    await _severityRepository.Update(UpdateSeverity, initiatingUser.Id);

                    var updatedSeverity = await _severityRepository.Search(new SeverityRootFilter
                    {
                        Filter = new SeverityFilter
                        {
                            Id = new()
                            {
                                Type = Models.Filters.FieldFilters.IntMatchType.Equals,
                                Values = [UpdateSeverity.Id]

                            }
                        }
                    });
                    // First throws only when nothing matches, such as for an unknown Id, and the
                    // catch reports that as an Error. If several rows match, the first is
                    // returned.
                    return response.SetData(updatedSeverity.Items.First()).AddInfo<Success>("Severity Updated");
                }
            }
            catch (Exception e)
            {
                _logger.Error("A problem occurred while updating the Severity", e);
                response.AddInfo<Error>("A problem occurred while updating the Severity");
            }
            return response;
        }
        public async Task<ServiceLayerResponse> Delete(int causeId, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse();
            try
            {

                if (response.IsSuccess)
                {
                    // No validation is performed for a delete, and the SeverityDelete claim is the
                    // only check made before the repository call.
                    if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.SeverityDelete, initiatingUser))
                        return response.AddInfo<Unauthorized>("User is not authorized to delete a Severity");
                }
                // The id parameter is passed straight through to the repository. A successful
                // delete adds no Success message to the response.
                await _severityRepository.Delete(causeId, initiatingUser.Id);

            }
            catch (Exception e)
            {
                // The exception details are written only to the log, and the response carries the
                // generic Error text.
                _logger.Error("A problem occurred while deleting the Severity", e);
                response.AddInfo<Error>("A problem occurred while deleting the Severity");
            }
            return response;
        }
    }
}
