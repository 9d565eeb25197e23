/*
 * Carries the state passed between Active Directory resolution steps: the users being resolved,
 * the mapping container, the accumulated errors and three feature switches. A private constructor
 * sets the mapping container and the switches, and both public constructors chain to it. One
 * builds a container from explicit values. The other derives a new container from an existing one,
 * keeping its mapping and switches, replacing the users and appending further errors. Every field
 * is readonly, so a step changes state only by building a new container.
 */
using System.Collections.Generic;
using System.Linq;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Business.ActiveDirectory.Interfaces;
using Obverel.Domain.Business.ActiveDirectory.Models;
using Obverel.Domain.Models.User.Errors.Interfaces;
using Enumerable = System.Linq.Enumerable;
using Obverel.Domain.Models.User.Errors;

namespace Obverel.Domain.Business.ActiveDirectory.Interfaces
{
	public interface IActiveDirectoryResolutionContainer
	{
		IReadOnlyCollection<ResolvableActiveDirectoryUser> ResolvableUserSet { get; }
		IActiveDirectoryMappingContainer ActiveDirectoryMappingContainer { get; }
		ErrorContainerSet ErrorContainerSet { get; }
		bool IsDepartmentFeatureEnabled { get; }
		bool IsLocationFeatureEnabled { get; }
		bool IsUserReactivateFeatureEnabled { get; }
	}
}

namespace Obverel.Domain.Business.ActiveDirectory.Models
{
	public class ActiveDirectoryResolutionContainer : IActiveDirectoryResolutionContainer
	{
		/// <summary>
		/// Typed as a read-only collection, so consumers of the container cannot add or remove
		/// users through it.
		/// </summary>
		private readonly IReadOnlyCollection<ResolvableActiveDirectoryUser> _resolvableActiveDirectoryUserSet;
		private readonly IActiveDirectoryMappingContainer _activeDirectoryMappingContainer;
		private readonly bool _isDepartmentFeatureEnabled;
		private readonly bool _isLocationFeatureEnabled;
		private readonly bool _isUserReactivateFeatureEnabled;
		private readonly ErrorContainerSet _errorContainerSet;

		public IReadOnlyCollection<ResolvableActiveDirectoryUser> ResolvableUserSet => _resolvableActiveDirectoryUserSet;
		public IActiveDirectoryMappingContainer ActiveDirectoryMappingContainer => _activeDirectoryMappingContainer;
		public ErrorContainerSet ErrorContainerSet => _errorContainerSet;
		public bool IsDepartmentFeatureEnabled => _isDepartmentFeatureEnabled;
		public bool IsLocationFeatureEnabled => _isLocationFeatureEnabled;
		public bool IsUserReactivateFeatureEnabled => _isUserReactivateFeatureEnabled;

		private ActiveDirectoryResolutionContainer(IActiveDirectoryMappingContainer activeDirectoryMappingContainer, bool isDepartmentFeatureEnabled, bool isLocationFeatureEnabled, bool isUserReactivateFeatureEnabled)
		{
			_activeDirectoryMappingContainer = activeDirectoryMappingContainer;
			_isDepartmentFeatureEnabled = isDepartmentFeatureEnabled;
			_isLocationFeatureEnabled = isLocationFeatureEnabled;
			_isUserReactivateFeatureEnabled = isUserReactivateFeatureEnabled;
		}

		public ActiveDirectoryResolutionContainer(IEnumerable<ResolvableActiveDirectoryUser> resolvableActiveDirectoryUserSet,
													IActiveDirectoryMappingContainer activeDirectoryMappingContainer,
													ErrorContainerSet errorContainerSet,
													bool isDepartmentFeatureEnabled,
													bool isLocationFeatureEnabled,
													bool isUserReactivateFeatureEnabled) : this(activeDirectoryMappingContainer, isDepartmentFeatureEnabled, isLocationFeatureEnabled, isUserReactivateFeatureEnabled)
		{
			// The error set is stored as passed, unlike the deriving constructor, which always
			// builds a new ErrorContainerSet.
			_resolvableActiveDirectoryUserSet = resolvableActiveDirectoryUserSet.ToReadOnlyCollection();
			_errorContainerSet = errorContainerSet;
		}

		/// <summary>
		/// Reads the source container's mapping container and switches for the private constructor,
		/// so the source must not be null.
		/// </summary>
		public ActiveDirectoryResolutionContainer(IActiveDirectoryResolutionContainer activeDirectoryResolutionContainer,
													IEnumerable<ResolvableActiveDirectoryUser> resolvableActiveDirectoryUserSet,
													IEnumerable<IErrorContainer> errorContainerSet = null)
		 : this(activeDirectoryResolutionContainer.ActiveDirectoryMappingContainer, activeDirectoryResolutionContainer.IsDepartmentFeatureEnabled, activeDirectoryResolutionContainer.IsLocationFeatureEnabled, activeDirectoryResolutionContainer.IsUserReactivateFeatureEnabled)
		{
			_resolvableActiveDirectoryUserSet = resolvableActiveDirectoryUserSet.ToReadOnlyCollection();
			// Existing errors come first and the extra ones follow. For example, two inherited
			// errors plus one passed in give a new set of three in that order. ToList snapshots
			// the combined sequence before it is wrapped.
			var errorCollection = activeDirectoryResolutionContainer.ErrorContainerSet.EmptyEnumerableIfNull().Concat(errorContainerSet.EmptyEnumerableIfNull()).ToList();
			_errorContainerSet = new ErrorContainerSet(errorCollection);
		}
	}
}
