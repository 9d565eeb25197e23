/*
 * Activatable access to custom screens and issue forms. Reads cover field presence per issue type,
 * the form iid for an issue type, a screen by id, paged form search and the default form. Writes
 * place a user-defined field on forms, rename it, remove it and clear orphaned form data.
 */
using Obverel.Domain.DataAccess.Models;
using Obverel.Domain.DataAccess.Models.IssueHub;
using Obverel.Domain.DataAccess.Repository.Common.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.IssueForm;
using Obverel.Domain.Models.UserDefinedFields;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.Interfaces
{
    public interface ICustomScreenRepository : IActivatable
    {
        Task<IEnumerable<PresenceOfFieldsOnIssuesCustomScreen>> GetFieldPresenceForIssueTypes(IEnumerable<int> issueTypeIds);
        Task<int> GetIssueFormIidForIssueType(int issueTypeIid);
        Task<CustomScreen> GetById(int id);
        Task<Paged<ViewIssueForm>> Search(AdvancedIssueFormRootFilter filter);
        Task<ViewIssueForm> GetDefault();
        Task<int> InsertUserDefinedFieldDefinition(int userDefinedFieldIid, UdfType udfType, string displayName, string initiatingUserId);
        /// <summary>
        /// Takes an int display order; GetNextDisplayOrderOnDefaultIssueForm resolves to an int of
        /// the same kind for the default form.
        /// </summary>
        Task<int> InsertUserDefinedFieldFormData(int issueFormFieldIid, int displayOrder, string initiatingUserId);
        Task UpdateUserDefinedFieldDisplayName(int userDefinedIid, string displayName, string initiatingUserId);
        Task<int> GetNextDisplayOrderOnDefaultIssueForm();
        Task DeleteUserDefinedFieldFromIssueForms(int userDefinedFieldIid, string initiatingUserId);
        /// <summary>
        /// Takes only the initiating user, so it is not scoped to a field or form the caller names.
        /// </summary>
        Task DeleteOrphanedIssueFormData(string initiatingUserId);
    }
}
