/*
 * Declares no members of its own beyond IMultiSelectListRepository.
 */
namespace Obverel.Domain.DataAccess.Repository.Issues.UserDefined.List.Interfaces;

public interface IIssueMultiSelectListRepository : IMultiSelectListRepository
{
}
