/*
 * Extends the generic data model operations for IssueSubType4 with a fetch by integer ID and a
 * fetch of all records wrapped in a results container.
 */
using ObveRel.Common;
using Obverel.API.Data.Models.Models.IssueSubTypeModels;
using Obverel.DataModels.DTOs;
using System;
using System.Threading.Tasks;

namespace Obverel.BusinessLogic
{
    public interface IIssueSubType4BusinessLayerOperationsAsync : IDataModelOperationsAsync<IssueSubType4, ReadIssueSubType4DTO>, IDisposable
    {
        Task<ReadIssueSubType4DTO> FetchIssueSubType4ForIssueSubType4IDAsync(int issueSubType4ID);

        Task<QueryResultsContainer<ReadIssueSubType4DTO>> GetAllIssueSubTypes4Async();
    }
}
