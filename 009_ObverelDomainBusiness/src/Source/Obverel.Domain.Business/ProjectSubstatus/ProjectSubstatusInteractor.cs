/*
 * Switches a project substatus between active and inactive for a requesting user. The request is
 * checked against the UpdateProjectSubstatus claim before anything is written. Only then does the
 * substatus repository receive the id, the flag and the user's id, and its boolean reply is
 * returned as the response data. A failure in either step is logged and turned into an Error info
 * rather than thrown.
 */
using Obverel.Domain.Business.Common.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.ProjectSubstatus.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess;
using Obverel.Domain.DataAccess.Repository.Common.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.ProjectSubstatusRepository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.LicenseKey.Reader;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Models.Projects;

namespace Obverel.Domain.Business.ProjectSubstatus
{
  public class ProjectSubstatusInteractor : IProjectSubstatusInteractor, IActiveToggle
  {
    private readonly ILogger<ProjectSubstatusInteractor> _logger;
    private readonly IApplicationParameterInteractor _parameterInteractor;
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly IProjectSubstatusRepository _projectSubstatusRepository;
    private readonly ICachedParametersRepository _cachedParametersRepository;

    public ProjectSubstatusInteractor(
      ILogger<ProjectSubstatusInteractor> logger,
      IApplicationParameterInteractor parameterInteractor,
      IClaimsAuthorizer claimsAuthorizer,
      IProjectSubstatusRepository projectSubstatusRepository,
      ICachedParametersRepository cachedParametersRepository)
    {
      this._logger = logger;
      _parameterInteractor = parameterInteractor;
      _claimsAuthorizer = claimsAuthorizer;
      _projectSubstatusRepository = projectSubstatusRepository;
      _cachedParametersRepository = cachedParametersRepository;
    }

    /// <summary>
    /// Catching Exception around both awaits means a failure in the authorizer is reported the same
    /// way as a failure in the write.
    /// </summary>
    public async Task<ServiceLayerResponse<bool>> SetActiveStatus(int id, bool isActive, IUserIds initiatingUser)
    {
      var result = new ServiceLayerResponse<bool>();
      try
      {
        // Authorization receives the whole IUserIds, whereas the write below uses only its Id.
        var isAuthorized =
            await _claimsAuthorizer.Authorize(AuthorizationClaim.UpdateProjectSubstatus,
                initiatingUser);
        if (!isAuthorized)
        {
          return result.AddInfo<Unauthorized>(
              "User is not authorized to update a Project Substatus");
        }

        // Reached only after a true authorization result, and the repository's boolean is passed
        // on unchanged as Data.
        var updateSuccess =
            await _projectSubstatusRepository.SetActiveStatus(id, isActive, initiatingUser.Id);

        result.AddInfo<Success>("Project Substatus updated successfully")
            .SetData(updateSuccess);
      }
      catch (Exception exception)
      {
        // The log and the response share the same text, but only the log gets the exception.
        // SetData is skipped on this path.
        _logger.LogError(exception, "A problem occurred while updating the Project Substatus");
        result.AddInfo<Error>("A problem occurred while updating the Project Substatus");
      }

      return result;
    }
  }
}
