/*
 * Declares a paged restriction search and an unpaged fetch of all restrictions, both taking the
 * initiating user as a string id and a CancellationToken that defaults to none.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.Restrictions;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Restrictions.interfaces;

public interface IGetRestrictionsInteractor
{
    Task<PagedServiceLayerResponse<Restriction>> Search(RestrictionFilter filter, string initiatingUserId, CancellationToken cancellationToken = default);
 
    Task<ServiceLayerResponse<IEnumerable<Restriction>>> GetAll(string initiatingUserId, CancellationToken cancellationToken = default);
    
}
