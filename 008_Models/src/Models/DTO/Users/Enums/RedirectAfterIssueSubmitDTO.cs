using System.Text.Json.Serialization;
using Obverel.Domain.Models;

namespace Obverel.ApiV2.Site.Models.DTO.Users.Enums
{
    /// <summary>
    /// Determines if a user will be redirected to the issue submit or issue view screen after creating a new issue (either by submitting a new issue or copying an existing one).
    /// Note: This setting is ignored by ad hoc searches.
    /// </summary>
    public enum RedirectAfterIssueSubmitDTO
    {
        IssueView,
        IssueSubmit,
        Dashboard,
        IssueHub
    }
}
