using Obverel.Domain.Models;
using Obverel.Domain.Models.Permissions;
using Obverel.Domain.Models.QuickNote;

namespace Obverel.Domain.DataAccess.Repository.QuickNote.Interfaces;

public interface IQuickNoteShareRepository
{
    /// <summary>
    /// Unlike SearchUsers and SearchGroups, this search takes no initiating user ID.
    /// </summary>
    Task<Paged<QuickNoteShareExisting>> Search(QuickNoteShareFilter filter);

    /// <summary>
    /// Returns the created share rather than only its ID.
    /// </summary>
    Task<QuickNoteShareExisting> Create(QuickNoteShareCreate quickNoteShare,string initiatingUserId);

    /// <summary>
    /// Deletes by the pair of iid and entity type. Both values are needed to pick the shares to
    /// remove.
    /// </summary>
    Task DeleteByIidAndEntityType(int iid, QuickNoteShareEntityType entityType, string initiatingUserId);

    /// <summary>
    /// Looks up by ID and share entity type together, as DeleteByIidAndEntityType does.
    /// </summary>
    Task<QuickNoteShareExisting> GetByIdAndShareType(int id, QuickNoteShareEntityType shareEntityType);

    /// <summary>
    /// Searches for users from specified filter conditions with pagination support
    /// </summary>
    /// <param name="filter">The filter conditions to apply for searching. entitys</param>
    /// <param name="initiatingUserId"></param>
    /// <returns>
    /// A task that represents the asynchronous operation. The task result contains a paginated
    /// collection of entity rows matching the filter criteria
    /// </returns>
    Task<Paged<QuickNoteShareWithUser>> SearchUsers(QuickNoteShareWithUserFilter filter, string initiatingUserId);

    /// <summary>
    /// Searches for users from specified filter conditions with pagination support
    /// </summary>
    /// <param name="filter">The filter conditions to apply for searching. entitys</param>
    /// <param name="hasAnyPermissions">The permission for every returned entity</param>
    /// <param name="initiatingUserId"></param>
    /// <returns>
    /// A task that represents the asynchronous operation. The task result contains a paginated
    /// collection of entity rows matching the filter criteria
    /// </returns>
    Task<Paged<QuickNoteShareWithUser>> SearchUsers(QuickNoteShareWithUserFilter filter, Permission hasAnyPermissions, string initiatingUserId);

    /// <summary>
    /// Searches for groups from specified filter conditions with pagination support
    /// </summary>
    /// <param name="filter">The filter conditions to apply for searching. entitys</param>
    /// <param name="initiatingUserId"></param>
    /// <returns>
    /// A task that represents the asynchronous operation. The task result contains a paginated
    /// collection of entity rows matching the filter criteria
    /// </returns>
    Task<Paged<QuickNoteShareWithGroup>> SearchGroups(QuickNoteShareWithGroupFilter filter, string initiatingUserId);
}
