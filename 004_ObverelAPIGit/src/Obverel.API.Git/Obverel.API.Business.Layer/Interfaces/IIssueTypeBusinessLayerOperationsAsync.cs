/*
 * Extends the generic data model operations for issue types with a fetch by integer ID and a fetch
 * of all issue types in a results container.
 */
using ObveRel.Common;
using Obverel.API.Data.Models.Models.IssueTypeModels;
using Obverel.DataModels.DTOs;
using System;
using System.Threading.Tasks;

namespace Obverel.BusinessLogic
{
    public interface IIssueTypeBusinessLayerOperationsAsync : IDataModelOperationsAsync<IssueType, ReadIssueTypeDTO>, IDisposable
    {
        Task<ReadIssueTypeDTO> FetchIssueTypeForIssueTypeIDAsync(int issueTypeID);

        Task<QueryResultsContainer<ReadIssueTypeDTO>> GetAllIssueTypesAsync();
    }
}
