/*
 * Stores a user's or group's Permission flags as a single long value in UserPermissions, keyed by
 * UserID. UpdatePermissions changes nothing when no row exists, and InsertPermissions adds a row
 * without checking, so DoesExist is the way to choose between them.
 */
using System.Data;
using Microsoft.Extensions.Logging;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Permissions;

namespace Obverel.Domain.DataAccess.Repository;

/// <summary>
/// Reads and writes the permission flags of a user or group (the [UserPermissions] table).
/// </summary>
public class PermissionsRepository : DapperRepository, IPermissionsRepository
{
    private const string _sqlToInsertPermissions =
        "INSERT INTO [UserPermissions] ([UserID], [Permissions], [ModifiedBy]) VALUES (@UserId, @Permissions, @ModifiedBy)";
    private const string _sqlToUpdatePermissions =
        "UPDATE [UserPermissions] SET [Permissions] = @Permissions, [ModifiedBy] = @ModifiedBy WHERE [UserID] = @UserId";
    private const string _sqlToTestIfPermissionsExist =
        "SELECT CAST(COUNT(*) AS BIT) FROM [UserPermissions] WHERE [UserID] = @UserId";

    public PermissionsRepository(IDbConnection connection, ILogger<PermissionsRepository> logger) : base(connection, logger)
    {
    }

    public async Task UpdatePermissions(string userId, Permission permissions, string initiatingUserId)
    {
        // The flags enum is stored through a long cast, so every set flag persists as one bit of a
        // single number.
        await ExecuteNonQuery(_sqlToUpdatePermissions, new { UserId = userId, Permissions = (long)permissions, ModifiedBy = initiatingUserId });
    }

    public async Task InsertPermissions(string userId, Permission permissions, string actingUserId)
    {
        await ExecuteNonQuery(_sqlToInsertPermissions, new { UserId = userId, Permissions = (long)permissions, ModifiedBy = actingUserId });
    }

    public async Task<bool> DoesExist(string userId)
    {
        // CAST(COUNT(*) AS BIT) gives true for any count above zero.
        return await ExecuteScalar<bool>(_sqlToTestIfPermissionsExist, new { UserId = userId });
    }
}
