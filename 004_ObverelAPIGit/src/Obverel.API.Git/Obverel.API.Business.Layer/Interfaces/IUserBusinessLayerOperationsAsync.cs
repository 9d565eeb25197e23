/*
 * Declares the asynchronous user operations over User entities with DTOBase models: fetch one,
 * list all, create, update, change password and inactivate.
 */
using Obverel.API.Data.Models.Models.UserModels;
using Obverel.DataModels.DTOs;
using ObveRel.Common;
using System;
using System.Threading.Tasks;

namespace Obverel.BusinessLogic
{
    /// <summary>
    /// IDisposable is already required through the base interface, so it is listed here a second
    /// time.
    /// </summary>
    public interface IUserBusinessLayerOperationsAsync : IDataModelOperationsAsync<User, DTOBase>, IDisposable
    {
        Task<ReadUserDTO> FetchUserForUserIDAsync(string userID, bool canRetrieveUserPhoto);

        Task<QueryResultsContainer<ReadUserDTO>> GetAllUsersAsync();

        /// <summary>
        /// Every write operation here returns a string rather than a DTO.
        /// </summary>
        Task<string> CreateUserAsync(CreateUserDTO createUserDTO);

        Task<string> UpdateUserAsync(UpdateUserDTO updateUserDTO);

        Task<string> UpdateUserPasswordAsync(UpdateUserPasswordDTO updateUserPasswordDTO);

        Task<string> InactivateUserAsync(InactivateUserDTO inactivateUserDTO);
    }
}
