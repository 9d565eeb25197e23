/*
 * Gives IssueSubType3 the generic data model operations plus a lookup by integer ID and a call
 * returning every record in a results container.
 */
using ObveRel.Common;
using Obverel.API.Data.Models.Models.IssueSubTypeModels;
using Obverel.DataModels.DTOs;
using System;
using System.Threading.Tasks;

namespace Obverel.BusinessLogic
{
    public interface IIssueSubType3BusinessLayerOperationsAsync : IDataModelOperationsAsync<IssueSubType3, ReadIssueSubType3DTO>, IDisposable
    {
        Task<ReadIssueSubType3DTO> FetchIssueSubType3ForIssueSubType3IDAsync(int issueSubType3ID);

        Task<QueryResultsContainer<ReadIssueSubType3DTO>> GetAllIssueSubTypes3Async();
    }
}
