/*
 * Adds no members to IEntitySpecificClaimsAuthorizer; it only provides a separate type.
 */
namespace Obverel.Domain.Business.Authorization.Interfaces;

public interface IIssueEntitySpecificClaimsAuthorizer : IEntitySpecificClaimsAuthorizer
{
}
