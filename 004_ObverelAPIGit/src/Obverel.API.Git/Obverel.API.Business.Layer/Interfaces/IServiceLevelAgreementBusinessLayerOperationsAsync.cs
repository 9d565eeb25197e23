/*
 * Declares service level agreement operations on top of the generic data model operations: one
 * agreement fetched by its integer ID, and every agreement returned in a results container.
 */
using ObveRel.Common;
using Obverel.API.Data.Models.Models.ServiceLevelAgreementModels;
using Obverel.DataModels.DTOs;
using System;
using System.Threading.Tasks;

namespace Obverel.BusinessLogic
{
    public interface IServiceLevelAgreementBusinessLayerOperationsAsync : IDataModelOperationsAsync<ServiceLevelAgreement, ReadServiceLevelAgreementDTO>, IDisposable
    {
        Task<ReadServiceLevelAgreementDTO> FetchServiceLevelAgreementForServiceLevelAgreementIDAsync(int serviceLevelAgreementID);

        Task<QueryResultsContainer<ReadServiceLevelAgreementDTO>> GetAllServiceLevelAgreementsAsync();
    }
}
