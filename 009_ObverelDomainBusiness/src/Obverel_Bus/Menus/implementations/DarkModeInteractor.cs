/*
 * Passes a user's dark-mode setting straight to the repository and returns the repository's
 * success flag, without checking the user or the state.
 */
using Obverel.Domain.Business.Menus.interfaces;
using Obverel.Domain.DataAccess.Repository.Menus.interfaces;
using System.Threading.Tasks;
using System;

namespace Obverel.Domain.Business.Menus
{
    public class DarkModeInteractor : IDarkModeInteractor
    {
        private readonly IDarkModeRepository _darkModeRepository;
        public DarkModeInteractor(IDarkModeRepository darkModeRepository)
        {
            // A null repository fails at construction rather than on the first write.
            _darkModeRepository = darkModeRepository ?? throw new ArgumentNullException(nameof(darkModeRepository));
        }

        #region Write

        public Task<bool> SetDarkModeState(string user, bool state)
        {
            // The repository takes the state before the user, the reverse of this method's
            // parameter order.
            return _darkModeRepository.SetDarkModeState(state, user);
        }
        #endregion Write
    }
}
