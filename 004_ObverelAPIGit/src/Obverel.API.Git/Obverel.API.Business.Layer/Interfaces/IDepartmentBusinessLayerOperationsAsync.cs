/*
 * Declares department-specific async operations on top of the generic data model operations: one
 * department by integer ID, and all departments wrapped in a results container.
 */
using ObveRel.Common;
using Obverel.API.Data.Models.Models.DepartmentModels;
using Obverel.DataModels.DTOs;
using System;
using System.Threading.Tasks;

namespace Obverel.BusinessLogic
{
    public interface IDepartmentBusinessLayerOperationsAsync : IDataModelOperationsAsync<Department, ReadDepartmentDTO>, IDisposable
    {
        Task<ReadDepartmentDTO> FetchDepartmentForDepartmentIDAsync(int departmentID);

        Task<QueryResultsContainer<ReadDepartmentDTO>> GetAllDepartmentsAsync();
    }
}
