using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.GlobalIssues;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.GlobalIssues.Interfaces
{
    public interface IGlobalIssueCascadeInteractor
    {
        /// <summary>
        /// Cascade issue updates to linked issues via setup patterns
        /// </summary>
        /// <param name="request"></param>
        /// <param name="initiatingUser"></param>
        /// <returns></returns>
        Task<ServiceLayerResponse> CascadeOnChange(GlobalIssueCascadeRequest request, IUserIds initiatingUser);
    }
}
