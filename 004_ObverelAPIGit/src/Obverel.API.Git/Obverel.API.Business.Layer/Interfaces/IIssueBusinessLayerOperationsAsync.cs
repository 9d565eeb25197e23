/*
 * Declares async issue operations over the generic data model operations: fetch one issue or a set
 * by number, create, update and search. Notes are left out of both fetches unless canIncludeNotes
 * is set.
 */
using Obverel.API.Data.Models.Models.IssueModels;
using Obverel.DataModels.DTOs;
using ObveRel.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.BusinessLogic
{
    public interface IIssueBusinessLayerOperationsAsync : IDataModelOperationsAsync<Issue, IssueDTOBase>, IDisposable
    {
        Task<ReadIssueDTO> FetchIssueForIssueNumberAsync(int issueNumber, bool canIncludeNotes = false);

        Task<IQueryResultsContainer<ReadIssueDTO>> GetIssuesForIssueNumbersAsync(IReadOnlyCollection<int> issueNumbers, bool canIncludeNotes = false);

        Task<int?> CreateIssueAsync(CreateIssueDTO issueDTO);

        Task<int?> UpdateIssueAsync(UpdateIssueDTO issueDTO);

        Task<IQueryResultsContainer<ReadIssueDTO>> SearchIssuesAsync(SearchIssueDTO searchIssueDTO);
    }
}
