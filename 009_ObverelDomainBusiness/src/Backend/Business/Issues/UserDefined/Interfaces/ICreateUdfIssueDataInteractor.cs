using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Create;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.UserDefined.Interfaces
{
    public interface ICreateUdfIssueDataInteractor
    {
        Task<ServiceLayerResponse> SaveUdfIssueData(CreateUdfIssueData udfIssueData, int issueIid);
        /// <summary>
        /// Given the UDF issue data, checks the UDFs to see if any will result in new active record for tasks
        /// </summary>
        /// <param name="udfIssueData"></param>
        /// <returns></returns>
        Task<ServiceLayerResponse<IEnumerable<int>>> CheckListUdfsForActiveTasks(CreateUdfIssueData udfIssueData);
    }
}
