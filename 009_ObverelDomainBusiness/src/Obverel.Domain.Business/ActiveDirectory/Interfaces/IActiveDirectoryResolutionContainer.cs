using Obverel.Domain.Business.ActiveDirectory.Models;
using Obverel.Domain.Models.User.Errors;
using System.Collections.Generic;

namespace Obverel.Domain.Business.ActiveDirectory.Interfaces
{
    public interface IActiveDirectoryResolutionContainer
    {
        /// <summary>
        /// There are cases where we want to examine any valid AD user directly...
        /// </summary>
        IReadOnlyCollection<ResolvableActiveDirectoryUser> ResolvableUserSet { get; }
        ErrorContainerSet ErrorContainerSet { get; }
        bool IsDepartmentFeatureEnabled { get; }
        bool IsLocationFeatureEnabled { get; }
        bool IsUserReactivateFeatureEnabled { get; }
        IActiveDirectoryMappingContainer ActiveDirectoryMappingContainer { get; }
    }
}
