/*
 * Returns an issue's form fields of one UdfType, looked up by issue number. It also inherits the
 * active-status toggle from IActiveToggle.
 */
using Obverel.Domain.Business.Common.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.IssueForm;
using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.Domain.Business.IssueForm.Interfaces;

public interface IIssueFormInteractor : IActiveToggle
{
    Task<ServiceLayerResponse<IEnumerable<ViewIssueFormField>>> GetIssueUdfFieldsByType(
        int issueNumber,
        UdfType type,
        IUserIds initiatingUser);    
}
