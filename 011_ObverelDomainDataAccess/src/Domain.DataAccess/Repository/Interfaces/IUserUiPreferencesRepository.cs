/*
 * Reads a user's UI preferences view by user number and saves preferences along with the
 * initiating user's id.
 */
using Obverel.Domain.Models.User;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.Interfaces
{
    public interface IUserUiPreferencesRepository
    {
        Task<UiPreferencesView> Get(int userNumber);

        Task Save(UiPreferences preferences, string initiatingUserId);
    }
}
