/*
 * Adds no members to IEntitySpecificClaimsAuthorizer; it only provides a distinct type.
 */
namespace Obverel.Domain.Business.Authorization.Interfaces;

public interface IIssueAttachmentEntitySpecificClaimsAuthorizer : IEntitySpecificClaimsAuthorizer
{
}
