/*
 * Toggles a department's active flag through the IActiveToggle contract. The initiating user must
 * hold the PLATFORM_LOCATIONS_EDIT claim. The repository's bool result becomes the response data
 * alongside a Success entry, and exceptions are logged and reported as an Error entry. Unlike the
 * DepartmentInteractor methods, no departments-enabled feature check is made here.
 */
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Common.Interfaces;
using Obverel.Domain.Business.Departments.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Department;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Departments
{
    public class UpdateDepartmentInteractor : IUpdateDepartmentInteractor, IActiveToggle
    {
        private readonly IDepartmentRepository _departmentRepository;
        private readonly IClaimsAuthorizer _claimsAuthorizer;
        private readonly ICachedParametersRepository _cachedParametersRepository;
        private readonly ILogger<UpdateDepartmentInteractor> _logger;

        public UpdateDepartmentInteractor(
            IDepartmentRepository departmentRepository,
            IClaimsAuthorizer claimsAuthorizer,
            ICachedParametersRepository cachedParametersRepository,
            ILogger<UpdateDepartmentInteractor> logger)
        {
            _logger = logger;
            _departmentRepository = departmentRepository;
            _claimsAuthorizer = claimsAuthorizer;
            _cachedParametersRepository = cachedParametersRepository;
        }

        public async Task<ServiceLayerResponse<bool>> SetActiveStatus(int id, bool isActive, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse<bool>();

            try
            {
                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.PLATFORM_LOCATIONS_EDIT, initiatingUser))
                {
                    return response.AddInfo<Unauthorized>("User is not authorized to update a Department");
                }

                // The repository's bool is passed through as Data, and the Success entry is added
                // whether it is true or false, so callers must read Data.
                var wasUpdated = await _departmentRepository.SetActiveStatus(id, isActive, initiatingUser.Id);

                return response.AddInfo<Success>("Department status updated")
                               .SetData(wasUpdated);
            }
            catch (Exception ex)
            {
                // On exception Data is never set, and the response carries only the Error entry.
                LogAdapter.Error(_logger, "A problem occurred while updating the Department", ex);
                response.AddInfo<Error>("A problem occurred while updating the Department");
            }

            return response;
        }
    }
}
