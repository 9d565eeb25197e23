/*
 * Names the two scopes a restriction can apply to: group or organization.
 */
namespace Obverel.Domain.DataAccess.Repository;

public enum RestrictedToType
{
    Group,
    Organization
}
