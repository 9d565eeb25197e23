/*
 * Turns a workflow on or off after checking that the caller holds the escalation-rule update
 * claim; the change is stored through the escalation rule repository. SetActiveStatus builds a
 * single response object, and every exit path returns it. It carries Unauthorized when the claim
 * is missing, Success plus the repository's result when the update runs, or Error after a logged
 * exception. The initiating user's Id is passed to the repository together with the record id and
 * the new state.
 */
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Common.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.WorkFlows.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.WorkFlows
{
    public class WorkFlowInteractor : IWorkFlowInteractor, IActiveToggle
    {
        private readonly IEscalationRuleRepository _workFlowRepository;
        private readonly IClaimsAuthorizer _claimsAuthorizer;
        private readonly ILogger<WorkFlowInteractor> _logger;
        private readonly IApplicationParameterInteractor _applicationParameterInteractor;
        private readonly ICachedParametersRepository _cachedParametersRepository;

        public WorkFlowInteractor(IClaimsAuthorizer claimsAuthorizer, ILogger<WorkFlowInteractor> logger, IEscalationRuleRepository workFlowRepository, IApplicationParameterInteractor parameterInteractor, ICachedParametersRepository cachedParametersRepository)
        {
            _claimsAuthorizer = claimsAuthorizer;
            _logger = logger;
            _workFlowRepository = workFlowRepository;
            _applicationParameterInteractor = parameterInteractor;
            _cachedParametersRepository = cachedParametersRepository;
        }

        /// <summary>
        /// The response is created before the try block so the catch block can add its Error info
        /// to the same object that is returned at the end.
        /// </summary>
        public async Task<ServiceLayerResponse<bool>> SetActiveStatus(int id, bool isActive, Users.Interfaces.IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse<bool>();
            try
            {
                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.EscalationRuleUpdate, initiatingUser))
                {
                    return response.AddInfo<Unauthorized>("User is not authorized to update a Workflow");
                }
                // The repository result becomes the response data; a false result is still
                // reported with Success info.
                var success = await _workFlowRepository.SetActiveStatus(id, isActive, initiatingUser.Id);

                return response.AddInfo<Success>("WorkFlow updated successfully").SetData(success);
            }
            catch (Exception ex)
            {
                // After an exception the data keeps its default of false, and the response carries
                // only the Error info.
                _logger.LogError(ex, "A problem occurred while updating the WorkFlow");
                response.AddInfo<Error>("A problem occurred while updating the WorkFlow");
            }
            return response;
        }
    }
}
