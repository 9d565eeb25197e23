/*
 * Fills in each Active Directory user's display name using a format string read from the
 * application's parameters, then returns a new resolution container with the updated users. The
 * parameter is read before the tracing wrapper runs, so only the in-memory name resolution is
 * inside the traced step. The format string is passed unchanged to ResolveDisplayNames, which
 * applies it to the whole user set.
 */
namespace Obverel.Domain.Business.ActiveDirectory.Resolvers
{
    using global::Obverel.Domain.Business.ActiveDirectory.Extensions;
    using global::Obverel.Domain.Business.ActiveDirectory.Interfaces;
    using global::Obverel.Domain.Business.ActiveDirectory.Models;
    using global::Obverel.Domain.Business.ActiveDirectory.Resolvers.Interfaces;
    using static global::Obverel.Domain.Common.Globals.Globals;
    using global::Obverel.Domain.Common.Interactors;
    using global::Obverel.Domain.DataAccess.Repository;
    using global::Obverel.Domain.DataAccess.Repository.Interfaces;
    using System.Threading.Tasks;

    public class DisplayNameResolver: IDisplayNameResolver
    {
        #region Private Fields (Constants)

        private const ApplicationParameter _displayNameFormatParameterName = ApplicationParameter.DisplayName;

        #endregion

        #region Fields (Services)

        private readonly IParametersRepository _parameterRepository;

        #endregion

        #region Constructors

        public DisplayNameResolver(IParametersRepository parameterRepository)
        {
            _parameterRepository = parameterRepository;
        }

        #endregion

        #region Interface Method Implementations (IDisplayNameResolver)

        public async Task<IActiveDirectoryResolutionContainer> ResolveAsync(IResolverDependencyContainer resolverDependencyContainer)
        {
            var configuredDisplayNameFormat = await GetConfiguredDisplayNameFormatAsync();
            
            return resolverDependencyContainer.TracingInteractor.ExecuteFuncWithBeforeAndAfterTraceSteps(
                () => new ActiveDirectoryResolutionContainer(resolverDependencyContainer.ActiveDirectoryResolutionContainer, resolverDependencyContainer.ActiveDirectoryResolutionContainer.ResolvableUserSet.ResolveDisplayNames(configuredDisplayNameFormat)), Domain.Common.Globals.Globals.TraceEventID.ActiveDirectory);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Each call to ResolveAsync reads the parameter again, so a change to the stored format
        /// applies from the next resolution on.
        /// </summary>
        private async Task<string> GetConfiguredDisplayNameFormatAsync() => await _parameterRepository.GetParameterValueAsString(_displayNameFormatParameterName);

        #endregion

    }
}
