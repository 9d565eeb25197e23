/*
 * Looks up users by id, by part of an email address and by template, creates users from a template
 * or from explicit defaults, and reads group membership.
 */
using Obverel.Domain.DataAccess.Models.Legacy.Users;
using Obverel.Domain.Models.User;

namespace Obverel.Domain.DataAccess.Repository.Legacy.Email.Interfaces;

public interface IUserRepository
{
    Task<bool> Exists(string userId);

    Task<IEnumerable<IemUser>> GetByEmailAddressContains(string emailAddress);

    Task<IemUser> GetByUserId(string userId);

    Task<IemUser> GetByTemplateId(string templateId);

    /// <summary>
    /// Both create methods return a string.
    /// </summary>
    Task<string> CreateUserFromTemplate(string userId, string templateId, string firstName, string lastName, string displayName, string email, int primaryOrganizationId);

    /// <summary>
    /// Unlike the template path, takes the time zone, daylight flag, default organization, location
    /// and user type directly.
    /// </summary>
    Task<string> CreateUserFromDefaults(string userId, string firstName, string lastName, string displayName, string email, int timeZoneId, bool timeZoneDlt, int defaultOrganization, string defaultLocationId, int userTypeId);
    Task<IEnumerable<UserContactEmail>> GetEmailRecordsForUser(string userId);
    Task<bool> IsGroup(string userId);
    Task<IEnumerable<string>> GetGroupMemberIds(string groupId);
    Task<bool> TemplateExists(string templateId);

}
