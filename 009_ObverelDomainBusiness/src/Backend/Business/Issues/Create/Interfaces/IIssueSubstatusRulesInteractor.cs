using Obverel.Domain.Business.Issues.Create.Models;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.Create.Interfaces
{
    /// <summary>
    /// Processes substatus requests such as requests to apply a substatus, remove a substatus, or check the validity of the close rule
    /// </summary>
    public interface IIssueSubstatusRulesInteractor
    {
        Task<ServiceLayerResponse> ProcessSubstatusRequest(ProcessSubStatusRequest request, IUserIds initiatingUser);

        /// <summary>
        /// A method to process many substatus requests at once. For example, such a method might be used when when opening and closing
        /// many issues at once (bulk workflow)
        /// </summary>
        /// <param name="requests"></param>
        /// <param name="initiatingUser"></param>
        /// <returns></returns>
        Task<ServiceLayerResponse> ProcessManySubstatusRequests(IEnumerable<ProcessSubStatusRequest> requests, IUserIds initiatingUser);
    }
}
