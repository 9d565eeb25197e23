namespace Obverel.Services.Email.Incoming.MessageProcessor.UserMapping;

public interface IUserImporter
{
    /// <summary>
    /// Import user from Active Directory
    /// </summary>
    /// <param name="locationId">Location ID</param>
    /// <returns>Mapped user</returns>
    Task<UserMapper.MappedUser> HandleUserNotFound(string emailAddress, string emailName,
        UserMapper.UserMappingType mappingType,
        bool shouldSendUserCredentials, string? submitAsUserId, string templateId, int? organizationId,
        string locationId, bool determineDomain, string userTypeForLogging);
}
