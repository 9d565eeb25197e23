using Obverel.Domain.Models;
using Obverel.Domain.Models.SLA.ServiceLevelAgreements;

namespace Obverel.Domain.DataAccess.Repository.SLA.Interfaces;

/// <summary>
/// Service Level Agreement Repository
/// </summary>
public interface IServiceLevelAgreementRepository
{
    /// <summary>
    /// Searches for Service Level Agreements based on specified filter conditions with pagination support
    /// </summary>
    /// <param name="filter">The filter conditions to apply for searching Service Level Agreements</param>
    /// <returns>
    /// A task that represents the asynchronous operation. The task result contains a paginated
    /// collection of Service Level Agreements rows matching the filter criteria
    /// </returns>
    Task<Paged<ViewServiceLevelAgreement>> Search(ServiceLevelAgreementRootFilter filter);

    /// <summary>
    /// Create a new Service Level Agreement
    /// </summary>
    /// <param name="serviceLevelAgreement"></param>
    /// <returns></returns>
    Task<int> Create(CreateServiceLevelAgreement serviceLevelAgreement, string initiatingUserId);

    /// <summary>
    /// Update a Service Level Agreement
    /// </summary>
    /// <param name="serviceLevelAgreement"></param>
    /// <returns></returns>
    Task Update(UpdateServiceLevelAgreement serviceLevelAgreement, string initiatingUserId);

    /// <summary>
    /// Delete a Service Level Agreement
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    Task Delete(int id, string initiatingUserId);
}
