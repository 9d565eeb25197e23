/*
 * Stores a user's Permission value, and DoesExist lets a caller choose between InsertPermissions
 * and UpdatePermissions.
 */
using System.Threading.Tasks;
using Obverel.Domain.Models.Permissions;

namespace Obverel.Domain.DataAccess.Repository.Interfaces
{
    public interface IPermissionsRepository
    {
        Task UpdatePermissions(string userId, Permission permissions, string initiatingUserId);
        Task InsertPermissions(string userId, Permission permissions, string actingUserId);
        Task<bool> DoesExist(string userId);
    }
}
