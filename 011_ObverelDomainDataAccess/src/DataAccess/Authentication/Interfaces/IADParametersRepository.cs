/*
 * Declares one asynchronous lookup that fetches ADParameters keyed by a product id.
 */
using Obverel.Domain.DataAccess.Models;

namespace Obverel.Domain.DataAccess.Repository.Authentication.Interfaces;

public interface IADParametersRepository
{
    Task<ADParameters> GetById(int productId);
}
