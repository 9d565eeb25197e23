/*
 * Declares a validator for organization membership filters that adds no rules of its own beyond
 * those of its FilterValidator base class.
 */
using Obverel.Domain.Models.Organization;

namespace Obverel.Domain.Business.Users.Validators;

public class OrganizationMembershipFilterValidator : FilterValidator<OrganizationMembershipFilter, OrganizationMembershipSortOptions>
{
    public OrganizationMembershipFilterValidator()
    {
    }
}
