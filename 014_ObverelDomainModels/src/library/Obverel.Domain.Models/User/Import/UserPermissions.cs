/*
 * Import record pairing a user id with that user's Permission value.
 */
using Obverel.Domain.Models.Permissions;

#nullable enable

namespace Obverel.Domain.Models.User.Import
{
    public class UserPermissions
    {
        public string UserID { get; set; }
        public Permission Permissions { get; set; }
    }
}
