/*
 * Declares two separate duplicate-close operations: updating the status of the given issues and
 * adding duplicates to the associated-issue UDF.
 */
using Obverel.Domain.Business.Issues.Close.Models;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
namespace Obverel.Domain.Business.Issues.Close.Interfaces;

public interface ICloseDuplicateIssuesInteractor
{
    Task<ServiceLayerResponse> UpdateIssueStatus(IEnumerable<int> issuesToClose, IUserIds initiatingUser);

    Task<ServiceLayerResponse> AddDuplicateIssuesToAssociatedIssueUDF(CloseDuplicateIssues data);
}
