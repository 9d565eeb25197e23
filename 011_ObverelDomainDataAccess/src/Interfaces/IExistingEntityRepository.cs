/*
 * A single asynchronous existence check for an entity keyed by a contravariant id type.
 */
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.Interfaces
{
    public interface IExistingEntityRepository<in TEntityId>
    {
        Task<bool> DoesExist(TEntityId id);
    }
}
