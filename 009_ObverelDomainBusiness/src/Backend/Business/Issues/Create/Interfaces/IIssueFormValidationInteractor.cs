/*
 * Checks a CreateIssue request's form against its issue type, returning a ServiceLayerResponse
 * with no typed result.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.Create;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.Create.Interfaces
{
    public interface IIssueFormValidationInteractor
    {
        Task<ServiceLayerResponse> ValidateFormForIssueType(CreateIssue request);
    }
}
