/*
 * Abstract base for group searches whose results must be ShareWithGroup items and whose filters
 * derive from BaseGroupFilter. It adds no members of its own. It only narrows the generic types
 * and hands every dependency on to GroupSearchInteractor.
 */
using System;
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Groups;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Group;
using Obverel.Domain.Models.ShareWith;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.ShareWith;

public abstract class ShareWithGroupSearchInteractor<TFilter, TFilterSorts, TResult>
	: GroupSearchInteractor<TFilter, TFilterSorts, TResult>
	where TFilter : BaseGroupFilter<TFilterSorts>
	where TFilterSorts : Enum
	where TResult : ShareWithGroup
{
	/// <summary>
	/// Concrete subclasses supply all six dependencies, including the validator for their own
	/// filter type. The arguments are forwarded unchanged and in the same order to the base
	/// constructor.
	/// </summary>
	protected ShareWithGroupSearchInteractor(
		IClaimsAuthorizer claimsAuthorizer,
		IApplicationLicenseInteractor applicationLicenseInteractor,
		IUserRepository userRepository,
		IApplicationParameterInteractor applicationParameterInteractor,
		IValidator<TFilter> groupFilterValidator,
		ILogger<ShareWithGroupSearchInteractor<TFilter, TFilterSorts, TResult>> logger)
		: base(
			  claimsAuthorizer,
			  applicationLicenseInteractor,
			  userRepository,
			  applicationParameterInteractor,
			  groupFilterValidator,
			  logger)
	{
	}
}
