/*
 * Adds to the generic data model operations for UDField entities, exposed as user-defined field
 * type DTOs, a fetch by integer ID and a fetch of all types in a results container.
 */
using ObveRel.Common;
using Obverel.API.Data.Models.Models.UserDefinedFieldModels;
using Obverel.DataModels.DTOs;
using System;
using System.Threading.Tasks;

namespace Obverel.BusinessLogic
{
    public interface IUserDefinedFieldTypeBusinessLayerOperationsAsync : IDataModelOperationsAsync<UDField, ReadUserDefinedFieldTypeDTO>, IDisposable
    {
        Task<ReadUserDefinedFieldTypeDTO> FetchUserDefinedFieldTypeForUserDefinedFieldTypeIDAsync(int userDefinedFieldTypeID);

        Task<QueryResultsContainer<ReadUserDefinedFieldTypeDTO>> GetAllUserDefinedFieldTypesAsync();
    }
}
