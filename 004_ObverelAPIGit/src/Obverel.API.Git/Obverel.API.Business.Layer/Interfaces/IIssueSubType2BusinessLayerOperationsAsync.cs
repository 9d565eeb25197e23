/*
 * Adds to the generic data model operations for IssueSubType2 a fetch of one record by integer ID
 * and a fetch of all records in a results container.
 */
using ObveRel.Common;
using Obverel.API.Data.Models.Models.IssueSubTypeModels;
using Obverel.DataModels.DTOs;
using System;
using System.Threading.Tasks;

namespace Obverel.BusinessLogic
{
    public interface IIssueSubType2BusinessLayerOperationsAsync : IDataModelOperationsAsync<IssueSubType2, ReadIssueSubType2DTO>, IDisposable
    {
        Task<ReadIssueSubType2DTO> FetchIssueSubType2ForIssueSubType2IDAsync(int issueSubType2ID);

        Task<QueryResultsContainer<ReadIssueSubType2DTO>> GetAllIssueSubTypes2Async();
    }
}
