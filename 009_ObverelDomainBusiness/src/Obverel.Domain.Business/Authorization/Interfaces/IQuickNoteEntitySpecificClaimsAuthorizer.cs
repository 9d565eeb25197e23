/*
 * Adds nothing to IEntitySpecificClaimsAuthorizer; it serves only as its own type.
 */
namespace Obverel.Domain.Business.Authorization.Interfaces;

public interface IQuickNoteEntitySpecificClaimsAuthorizer : IEntitySpecificClaimsAuthorizer
{
}
