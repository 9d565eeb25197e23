/*
 * Two separate steps used when closing duplicate issues. One sets the status of the given issues
 * through the close repository. The other adds each duplicate issue number as an Add operation on
 * the parent issue's associated-issue user defined field. Both return an empty response.
 * Exceptions from the repositories are not caught here.
 */
using Obverel.Domain.Business.Issues.Close.Interfaces;
using Obverel.Domain.Business.Issues.Close.Models;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Close.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Update.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.Update;

namespace Obverel.Domain.Business.Issues.Close;

/// <summary>
/// Closes duplicate issues and lists them in the associated-issue user defined field of their parent.
/// </summary>
public class CloseDuplicateIssuesInteractor : ICloseDuplicateIssuesInteractor
{
    private readonly ICloseDuplicateIssuesRepository _closeDuplicateIssuesRepository;
    private readonly IPatchIssueRepository _patchIssueRepository;

    public CloseDuplicateIssuesInteractor(
        ICloseDuplicateIssuesRepository closeDuplicateIssuesRepository,
        IPatchIssueRepository patchIssueRepository)
    {
        _closeDuplicateIssuesRepository = closeDuplicateIssuesRepository;
        _patchIssueRepository = patchIssueRepository;
    }

    public async Task<ServiceLayerResponse> UpdateIssueStatus(IEnumerable<int> issuesToClose, IUserIds initiatingUser)
    {
        await _closeDuplicateIssuesRepository.UpdateIssueStatus(issuesToClose, initiatingUser.Id);
        return new ServiceLayerResponse();
    }

    public async Task<ServiceLayerResponse> AddDuplicateIssuesToAssociatedIssueUDF(CloseDuplicateIssues data)
    {
        // A non-positive field id means there is no field to write, so success is returned without
        // patching.
        if (data.ParentAssociatedIssueUdfId <= 0)
            return new ServiceLayerResponse();

        // Duplicates [12, 15] with field id 7 give two Add operations, each putting one number
        // into field 7. Both are sent in one call for the parent issue.
        var operations = data.DuplicateIssueNumbers
            .Select(duplicate => new FieldUpdate(
                PatchOperation.Add,
                PatchIssueColumn.AssociatedIssueNbr,
                duplicate,
                PatchCategory.AssociatedIssueUdf,
                data.ParentAssociatedIssueUdfId))
            .ToList();

        await _patchIssueRepository.UpdateUserDefinedFields(data.ParentIssueNumber, operations);
        return new ServiceLayerResponse();
    }
}
