/*
 * Turns an auto-assignment rule's active flag on or off, but only after the claims authorizer
 * confirms the initiating user may edit auto-assignment rules. The outcome comes back in a
 * ServiceLayerResponse that carries an Unauthorized, Success or Error info, with data set only on
 * success.
 */
using Obverel.Domain.Business.AutoAssignment.Interfaces;
using Obverel.Domain.Business.Authorization;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Common.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.AutoAssignment.Interfaces;
using Obverel.Domain.DataAccess.Repository.Common.Interfaces;
using Obverel.Domain.Models;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.AutoAssignment;

public class AutoAssignmentInteractor : IAutoAssignmentInteractor, IActiveToggle
{
    private readonly IAutoAssignmentRepository _autoAssignmentRepository;
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly ILogger<AutoAssignmentInteractor> _logger;

    public AutoAssignmentInteractor(IClaimsAuthorizer claimsAuthorizer, ILogger<AutoAssignmentInteractor> logger,
        IAutoAssignmentRepository autoAssignmentRepository)
    {
        _claimsAuthorizer = claimsAuthorizer;
        _logger = logger;
        _autoAssignmentRepository = autoAssignmentRepository;
    }

    public async Task<ServiceLayerResponse<bool>> SetActiveStatus(
        int id, bool isActive, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse<bool>();

        try
        {
            // An unauthorized user returns early, before the repository is called, and the
            // response carries no data.
            if (await _claimsAuthorizer.Authorize(
                    Models.Authorization.AuthorizationClaim.Automation_AutoAssignmentRules_Edit,
                    initiatingUser) != true)
            {
                return response.AddInfo<Unauthorized>("User is not authorized to update Auto Assignments");
            }

            // The repository gets the initiating user's id along with the rule id and flag, and
            // its result becomes the response data.
            var patchResponse = await _autoAssignmentRepository.SetActiveStatus(
                id, isActive, initiatingUser.Id);

            response.AddInfo<Success>("Auto Assignment updated successfully")
                .SetData(patchResponse);
        }
        catch (Exception ex)
        {
            // Any exception from authorization or the repository is logged and turned into an
            // Error info instead of being rethrown, so the caller always receives a response.
            LogAdapter.Error(_logger, "A problem occurred while updating the Auto Assignment", ex);
            response.AddInfo<Error>("A problem occurred while updating the Auto Assignment");
        }

        return response;
    }
}
