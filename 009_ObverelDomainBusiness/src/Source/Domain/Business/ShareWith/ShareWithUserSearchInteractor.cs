/*
 * Abstract base for user searches whose results must be ShareWithUser items and whose filters
 * derive from BaseUserFilter. It adds no members and only narrows the generic types for
 * UserSearchInteractor.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.ShareWith;
using Obverel.Domain.Models.User;
using Microsoft.Extensions.Logging;
using System;

namespace Obverel.Domain.Business.ShareWith;

public abstract class ShareWithUserSearchInteractor<TFilter, TFilterSorts, TResult>
	: UserSearchInteractor<TFilter, TFilterSorts, TResult>
	where TFilter : BaseUserFilter<TFilterSorts> where TFilterSorts : Enum where TResult : ShareWithUser
{
	/// <summary>
	/// Takes five dependencies, with no license interactor unlike the group variant, and passes
	/// them to UserSearchInteractor in the same order.
	/// </summary>
	protected ShareWithUserSearchInteractor(
		ILogger<ShareWithUserSearchInteractor<TFilter, TFilterSorts, TResult>> logger,
		IValidator<TFilter> filterValidator,
		IUserRepository userRepository,
		IApplicationParameterInteractor parameterInteractor,
		IClaimsAuthorizer claimsAuthorizer
		)
		: base(logger, filterValidator, userRepository, parameterInteractor, claimsAuthorizer)
	{ }
}
