/*
 * Extends the generic data model operations for projects with a fetch by integer project ID and a
 * fetch of all projects in a results container.
 */
using ObveRel.Common;
using Obverel.API.Data.Models.Models.PriorityModels;
using Obverel.API.Data.Models.Models.ProjectModels;
using Obverel.DataModels.DTOs;
using System;
using System.Threading.Tasks;

namespace Obverel.BusinessLogic
{
    public interface IProjectBusinessLayerOperationsAsync : IDataModelOperationsAsync<Project, ReadProjectDTO>, IDisposable
    {
        Task<ReadProjectDTO> FetchProjectForProjectIDAsync(int projectID);

        Task<QueryResultsContainer<ReadProjectDTO>> GetAllProjectsAsync();
    }
}
