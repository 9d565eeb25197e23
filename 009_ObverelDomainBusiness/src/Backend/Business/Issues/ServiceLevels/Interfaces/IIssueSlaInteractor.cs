using Obverel.Domain.Business.Issues.ServiceLevels.Models;
using Obverel.Domain.Models;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.ServiceLevels.Interfaces
{
    public interface IIssueSlaInteractor
    {
        /// <summary>
        /// Processes the SLA for an issue, setting the response and resolution due dates based on the issue's service level
        /// </summary>
        /// <param name="issueIid"></param>
        /// <param name="request"></param>
        /// <returns></returns>
        Task<ServiceLayerResponse> ProcessIssueSla(int issueIid, ProcessIssueSlaRequest request);
    }
}
