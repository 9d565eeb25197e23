/*
 * Abstract validator for user filters. On top of FilterValidator's rules, it checks the primary
 * organization, agent and sysadmin criteria with the injected int and boolean filter validators.
 */
using System;
using FluentValidation;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.User;

namespace Obverel.Domain.Business.ShareWith;

public abstract class ShareWithFilterValidator<TShare, TSort> : FilterValidator<TShare, TSort>
	where TShare : BaseUserFilter<TSort> where TSort : Enum
{
	protected ShareWithFilterValidator(IValidator<IntFilter> intValidator, IValidator<BooleanFilter> booleanValidator)
	{
		// FilterValidator's parameterless constructor has already run, so these rules are added
		// after the base rules.
		RuleFor(x => x.PrimaryOrganizationId).SetValidator(intValidator);
		RuleFor(x => x.IsAgent).SetValidator(booleanValidator);
		RuleFor(x => x.IsSysAdmin).SetValidator(booleanValidator);
	}
}
