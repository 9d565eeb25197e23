using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.UserDefinedFields;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.Update.Interfaces
{
    public interface IPatchIssueWrappers
    {
        /// <summary>
        /// Retrieves an issue based on the issue's number
        /// </summary>
        /// <param name="issueNumber"></param>
        /// <param name="initiatingUser"></param>
        /// <returns></returns>
        Task<ViewIssue> GetIssue(int issueNumber, IUserIds initiatingUser);

        /// <summary>
        /// Retrieves the issue from cache. When multiple issue filter chips are specified, patch interactors for each assigned user are executed in parallel. This method helps avoid race conditions. 
        /// Note that this issue may be stale if change has occurred to the issue during patch operations so be careful with this method.
        /// </summary>
        /// <param name="issueNumber"></param>
        /// <param name="initiatingUser"></param>
        /// <returns></returns>
        Task<ViewIssue> GetIssueFromCache(int issueNumber, IUserIds initiatingUser);

        /// <summary>
        /// Retrieves an enumerable of UDF definitions based on an enumerable or enumerable of UDF definition numbers
        /// </summary>
        /// <param name="udfIds"></param>
        /// <returns></returns>
        Task<IEnumerable<UdfDefinition>> GetUdfDefinitions(IEnumerable<int> udfIds);
    }
}
