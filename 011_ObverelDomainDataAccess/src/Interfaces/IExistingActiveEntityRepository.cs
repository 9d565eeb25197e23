/*
 * Adds an active-state existence check to the plain DoesExist check, for any contravariant id
 * type.
 */
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.Interfaces
{
    public interface IExistingActiveEntityRepository<in TEntityId>: IExistingEntityRepository<TEntityId>
    {
        Task<bool> DoesExistInActiveState(TEntityId id);
    }
}
