/*
 * Writes imported users or groups to storage, one transactional action per import. Each public
 * entry point hands a private sequence to the transaction manager. That sequence stores the
 * entities first, then builds one primary-organization membership and one permission set per
 * entity from the same items and stores those. Groups reuse the user membership and permission
 * shapes, with the group's Id in the UserID slot. Exceptions from the sequence are logged and
 * returned as a Failure response instead of being thrown.
 */
using Obverel.Domain.Business.EntityImports.Models;
using Obverel.Domain.Business.Users.Import.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Users.Import.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Permissions;
using Obverel.Domain.Models.User.Import;
using Obverel.Domain.Transactions;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Users.Import;

public class EntityImportOrchestrator : IEntityImportOrchestrator
{
    private readonly IUserImportRepository _userImportRepository;
    private readonly IUserRepository _userRepository;
    private readonly ITransactionManager _transactionManager;
    private readonly ILogger<EntityImportOrchestrator> _logger;
    /// <summary>
    /// Default flags given to every imported user; groups get these too, plus assignment rights
    /// when round-robin. The flags are combined bitwise, so the value holds all three at once.
    /// </summary>
    private const Permission _defaultPermissions = Permission.Portal_Access | Permission.Submit_Issues | Permission.Is_Visible_On_Assignment_List;
    
    public EntityImportOrchestrator(IUserImportRepository userImportRepository, ITransactionManager transactionManager, IUserRepository userRepository, ILogger<EntityImportOrchestrator> logger)
    {
        _userImportRepository = userImportRepository;
        _transactionManager = transactionManager;
        _userRepository = userRepository;
        _logger = logger;
    }

    public async Task<ServiceLayerResponse> ImportUsers(ImportUsers importUsers, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse();

        try
        {
            // The whole sequence runs as one action passed to the transaction manager. Any
            // exception escaping it is caught below and returned as a Failure, so callers must
            // check IsSuccess rather than expect a throw.
            await _transactionManager.PerformActionInTransactionAsync(async () =>
            {
                // Only the initiating user's Id, which may be null, is passed on; every repository
                // call receives it.
                await ImportUsersInTransaction(importUsers, initiatingUser.Id);
            });
        }
        catch (Exception e)
        {
            _logger.Error("A problem occurred while orchestrating User Import", e);
            response.AddInfo<Failure>("A problem occurred while orchestrating User Import");
        }
        
        return response;       
    }
    
    public async Task<ServiceLayerResponse> ImportGroups(ImportGroups importGroups, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse();

        try
        {
            // Same pattern as ImportUsers: the group sequence runs inside one transaction action,
            // and a failure is reported rather than thrown.
            await _transactionManager.PerformActionInTransactionAsync(async () =>
            {
                await ImportGroupsInTransaction(importGroups, initiatingUser.Id);
            });
        }
        catch (Exception e)
        {
            _logger.Error("A problem occurred while orchestrating Group Import", e);
            response.AddInfo<Failure>("A problem occurred while orchestrating Group Import");
        }
        
        return response;       
    }

    private async Task ImportUsersInTransaction(ImportUsers importUsers, string? initiatingUserId)
    {
        // Users are stored first, before the display-name update and before the membership and
        // permission rows that refer to them by UserID.
        await _userImportRepository.ImportUsers(importUsers.Items, initiatingUserId);
        
        // Runs after the users are stored and before memberships are written; it receives only the
        // initiating user's Id, not the imported items.
        await _userRepository.UpdateAllUserDisplayNames(initiatingUserId);
        
        var memberships = FormatUserMemberships(importUsers.Items);
        
        await _userImportRepository.ImportMemberships(memberships, initiatingUserId);
        
        var userPermissions = FormatUserPermissions(importUsers.Items);
        
        await _userImportRepository.ImportPermissions(userPermissions, initiatingUserId);
    }

    /// <summary>
    /// One membership per imported user, pairing UserID with PrimaryOrganizationID. Select is
    /// deferred, so the projection runs only when the repository enumerates it.
    /// </summary>
    private static IEnumerable<PrimaryOrganizationMembership> FormatUserMemberships(IEnumerable<UserForImport> usersToImport)
    {
        return usersToImport.Select(u => new PrimaryOrganizationMembership
        {
            UserID = u.UserID,
            OrganizationID = u.PrimaryOrganizationID
        });
    }
    
    /// <summary>
    /// Every imported user gets exactly _defaultPermissions; no per-row permission value is read
    /// from the import.
    /// </summary>
    private static IEnumerable<UserPermissions> FormatUserPermissions(IEnumerable<UserForImport> usersToImport)
    {
        return usersToImport.Select(u => new UserPermissions
        {
            UserID = u.UserID,
            Permissions = _defaultPermissions
        });
    }
    
     /// <summary>
     /// Unlike the user path, groups skip the display-name update.
     /// </summary>
     private async Task ImportGroupsInTransaction(ImportGroups importGroups, string? initiatingUserId)
     {
        await _userImportRepository.ImportGroups(importGroups.Items, initiatingUserId);
        
        var memberships = FormatGroupMemberships(importGroups.Items);
        
        await _userImportRepository.ImportMemberships(memberships, initiatingUserId);
        
        var userPermissions = FormatGroupPermissions(importGroups.Items);
        
        await _userImportRepository.ImportPermissions(userPermissions, initiatingUserId);
    }
     
     /// <summary>
     /// Example: isRoundRobin true gives Portal_Access | Submit_Issues |
     /// Is_Visible_On_Assignment_List | Can_be_Assigned_Issues; false gives only the three
     /// defaults.
     /// </summary>
     private static Permission AddCanBeAssignedIssuesIfNeeded(bool isRoundRobin)
     {
         return isRoundRobin ? _defaultPermissions | Permission.Can_be_Assigned_Issues : _defaultPermissions;
     }
     
     /// <summary>
     /// The group Id fills the UserID slot, so the same ImportMemberships call serves both the user
     /// and group paths.
     /// </summary>
     private static IEnumerable<PrimaryOrganizationMembership> FormatGroupMemberships(IEnumerable<Models.Group.Import.GroupForImport> groupsToImport)
    {
        return groupsToImport.Select(u => new PrimaryOrganizationMembership
        {
            UserID = u.Id,
            OrganizationID = u.PrimaryOrganizationId
        });
    }
    
    /// <summary>
    /// Each group's permissions depend only on its IsRoundRobin value, through
    /// AddCanBeAssignedIssuesIfNeeded.
    /// </summary>
    private static IEnumerable<UserPermissions> FormatGroupPermissions(IEnumerable<Models.Group.Import.GroupForImport> groupsToImport)
    {
        return groupsToImport.Select(u => new UserPermissions
        {
            UserID = u.Id,
            Permissions = AddCanBeAssignedIssuesIfNeeded(u.IsRoundRobin)
        });
    }
}
