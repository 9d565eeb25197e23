/*
 * Declares async organization operations over the generic data model operations: fetch by ID,
 * fetch all, create and update. Create and update return a plain int, unlike the int? returned by
 * the attachment, issue and note create calls.
 */
using ObveRel.Common;
using Obverel.API.Data.Models.Models.OrganizationModels;
using Obverel.DataModels.DTOs;
using System;
using System.Threading.Tasks;

namespace Obverel.BusinessLogic
{
    public interface IOrganizationBusinessLayerOperationsAsync : IDataModelOperationsAsync<Organization, ReadOrganizationDTO>, IDisposable
    {
        Task<ReadOrganizationDTO> FetchOrganizationForOrganizationIDAsync(int organizationID);

        Task<QueryResultsContainer<ReadOrganizationDTO>> GetAllOrganizationsAsync();

        Task<int> CreateOrganizationAsync(CreateOrganizationDTO createOrganizationDTO);

        Task<int> UpdateOrganizationAsync(UpdateOrganizationDTO updateOrganizationDTO);
    }
}
