/*
 * Adds to the generic data model operations for issue subtypes a lookup of one subtype by integer
 * ID and a fetch of all subtypes in a results container.
 */
using ObveRel.Common;
using Obverel.API.Data.Models.Models.IssueSubTypeModels;
using Obverel.DataModels.DTOs;
using System;
using System.Threading.Tasks;

namespace Obverel.BusinessLogic
{
    public interface IIssueSubTypeBusinessLayerOperationsAsync : IDataModelOperationsAsync<IssueSubType, ReadIssueSubTypeDTO>, IDisposable
    {
        Task<ReadIssueSubTypeDTO> FetchIssueSubTypeForIssueSubTypeIDAsync(int issueSubTypeID);

        Task<QueryResultsContainer<ReadIssueSubTypeDTO>> GetAllIssueSubTypesAsync();
    }
}
