/*
 * Contract for choosing an organization id for an email address.
 */
namespace Obverel.Services.Email.Incoming.MessageProcessor.UserMapping;

public interface IOrganizationMapper
{
    Task<int> DetermineOrganization(string email);
}
