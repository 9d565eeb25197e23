/*
 * Lookup of one incoming-email keyword by an int id named productId, with a nullable result.
 */
using Dapper;
using Obverel.Domain.DataAccess.Models;

using SqlKata;
using SqlKata.Execution;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.Interfaces
{
    public interface IIncomingEmailKeywordRepository
    {
        Task<IncomingEmailKeyword?> GetById(int productId);
    }
}
