/*
 * Lookup of an escalation rule by int id, with a nullable result, on top of the activation members
 * inherited from IActivatable.
 */
using Dapper;
using Obverel.Domain.DataAccess.Repository.Common.Interfaces;
using Obverel.Domain.DataAccess.Models;
using Obverel.Domain.Models;
using SqlKata;
using SqlKata.Execution;
using System.Threading.Tasks;
namespace Obverel.Domain.DataAccess.Repository.Interfaces
{
    public interface IEscalationRuleRepository : IActivatable
    {
        Task<EscalationRule?> GetById(int id);
    }
}
