/*
 * Checks the values a new issue refers to, each check answering with a bool, and looks up the
 * service contracts of an organization.
 */
using Obverel.Domain.Models.Organization.ServiceContracts;
using Obverel.Domain.Models.Subtypes;

namespace Obverel.Domain.DataAccess.Repository.Issues.Create.Interfaces;

public interface IIssueCreateRepositoryWrapper
{
    Task<bool> DoesIssueTypeExist(int iid);
    Task<bool> IsUserMemberOfOrganization(string userId, int organizationId);
    Task<List<OrganizationServiceContract>?> GetOrganizationContracts(int contractIid, int organizationIid);
    Task<bool> DoesUserExist(int iid);
    Task<bool> DoesLocationExist(int iid);
    Task<bool> DoesConfigurationItemExist(int iid);
    /// <summary>
    /// Checks a whole set of asset ids and gives one bool for all of them.
    /// </summary>
    Task<bool> DoAllAssetsExist(IEnumerable<int> iids);
    Task<bool> DoesSubtypeExist(int iid, SubtypeLevel level);
    /// <summary>
    /// Checks a subtype against a parent id at the given subtype level.
    /// </summary>
    Task<bool> DoesSubtypeHaveValidParent(int subtypeIid, int parentIid, SubtypeLevel level);
    Task<bool> DoesDepartmentExist(int iid);
    Task<bool> DoesSeverityExist(int iid);
    Task<bool> DoesSubstatusExist(int iid);
    Task<bool> DoesClassExist(int iid);
    Task<bool> DoesPriorityExist(int iid);
    Task<bool> DoesCauseExist(int iid);
    /// <summary>
    /// Requires the task groups to exist in an active state, not only to exist.
    /// </summary>
    Task<bool> DoTaskGroupsExistInActiveState(IEnumerable<int> taskGroupIids);
    Task<bool> DoesSolutionExist(int iid);
    Task<bool> DoesProjectExist(int iid);
}
