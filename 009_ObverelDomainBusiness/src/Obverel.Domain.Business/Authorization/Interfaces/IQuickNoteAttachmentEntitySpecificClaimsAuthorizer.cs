/*
 * Adds nothing to IEntitySpecificClaimsAuthorizer beyond giving a distinct type to request.
 */
namespace Obverel.Domain.Business.Authorization.Interfaces;

public interface IQuickNoteAttachmentEntitySpecificClaimsAuthorizer : IEntitySpecificClaimsAuthorizer
{
}
