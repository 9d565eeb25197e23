/*
 * Reads and changes a user's organization memberships in the OrganizationsMembers table through
 * Dapper, finding the user by joining Users on UserNbr. Each write method turns the membership
 * list into a sequence of parameter objects, so Dapper runs its SQL once per membership. Adding
 * first loads the user's current organization ids and skips those already present. Deletes record
 * the initiating user through an audit stored procedure, while inserts and updates write it to
 * ModifiedBy. Reading compiles a query builder result and passes each paged row through a
 * transform that can drop or rewrite it.
 */
using System.Data;
using Obverel.Domain.DataAccess.QueryBuilder;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Organization;
using Microsoft.Extensions.Logging;
using SqlKata;
using Dapper;

namespace Obverel.Domain.DataAccess.Repository;

public class GroupOrganizationMembershipRepository : DapperRepository, IGroupOrganizationMembershipRepository
{
    public GroupOrganizationMembershipRepository(IDbConnection connection, ILogger<GroupOrganizationMembershipRepository> logger) : base(connection, logger)
    {
    }
    public async Task RemoveOrganizationMemberships(
        int memberUserNumber,
        IEnumerable<OrganizationMembership> memberships,
        string initiatingUserId)
    {
        // The OUTPUT clause collects each deleted row's Id into a table variable, so the audit
        // procedure attaches initiatingUserId to exactly those rows. Because the batch runs once
        // per membership, each run audits only its own deletion. If no row matches, the procedure
        // gets an empty set.
        await _connection.ExecuteAsync(@"
                DECLARE @rowKeysDeleted ctAdminAuditHistory_RowKeys;
                DELETE OrganizationsMembers 
                    OUTPUT 'OrganizationsMembers' AS ChangedTable, DELETED.Id AS RowKey INTO @rowKeysDeleted
                    FROM OrganizationsMembers om
                    JOIN Users U ON om.UserId = U.UserId
                    WHERE U.UserNbr = @memberUserNumber
                        AND om.OrganizationID = @Id;
                EXECUTE spAdminAuditHistory_SetInitiatingUserIdForDeletes @initiatingUserId, @rowKeysDeleted
                ",  memberships.Select(membership => new
        {
            memberUserNumber,
            Id = membership.Id,
            initiatingUserId = initiatingUserId
        }));
    }
    public async Task AddOrganizationMemberships(
        int memberUserNumber,
        IEnumerable<OrganizationMembership> memberships,
        string initiatingUserId)
    {
        // Existing ids are loaded in a single query before filtering, rather than once per
        // requested membership.
        var memberOrganizationIds = await _connection.QueryAsync<int>(@"SELECT OrganizationId FROM OrganizationsMembers om
                    JOIN users u on u.UserId = om.UserId
                    WHERE u.UserNbr = @memberUserNumber", new { memberUserNumber });
        // Keeps only memberships whose Id is not among the existing organization ids. For example,
        // existing {3, 7} and requested {7, 9} leave only 9 to insert.
        var newMemberships = memberships.Where(newMembership =>
            memberOrganizationIds.All(existingId => existingId != newMembership.Id));
        await ApplyOrganizationMemberships(initiatingUserId, newMemberships, memberUserNumber);
    }
    private async Task ApplyOrganizationMemberships(
        string initiatingUserId,
        IEnumerable<OrganizationMembership> newMemberships,
        int memberUserNumber)
    {
        // INSERT from SELECT takes UserId from Users by UserNbr. If no user has that number, the
        // SELECT returns nothing and no row is inserted.
        await _connection.ExecuteAsync(@"
                INSERT INTO OrganizationsMembers
                    (UserId, OrganizationId, AllowIssueEditingWithEditPermissions, CanViewUsers, ModifiedBy)
                    (SELECT U.UserId, @Id, @AllowIssueEditingWithEditPermissions, @CanViewUsers, @initiatingUserId
                    From users u
                    WHERE U.UserNbr = @memberUserNumber)",
            newMemberships.Select(membership => new
            {
                memberUserNumber,
                Id = membership.Id,
                AllowIssueEditingWithEditPermissions = membership.AllowIssueEditingWithEditPermissions,
                CanViewUsers = membership.CanViewUsers,
                initiatingUserId = initiatingUserId
            })
        );
    }
    public async Task UpdateOrganizationMemberships(
        int memberUserNumber,
        IEnumerable<OrganizationMembership> memberships,
        string initiatingUserId)
    {
        // Only rows that already exist for this user and organization are changed. A membership
        // with no matching row is not inserted here.
        await _connection.ExecuteAsync(@"
                UPDATE om
                    SET om.AllowIssueEditingWithEditPermissions = @AllowIssueEditingWithEditPermissions
                        , om.CanViewUsers = @CanViewUsers
                        , om.ModifiedBy = @initiatingUserId
                    FROM OrganizationsMembers om
                    INNER JOIN Users u ON u.UserId = om.UserId
                    WHERE u.UserNbr = @memberUserNumber
                        AND om.OrganizationId = @Id
                ", memberships.Select(membership => new
        {
            memberUserNumber,
            Id = membership.Id,
            AllowIssueEditingWithEditPermissions = membership.AllowIssueEditingWithEditPermissions,
            CanViewUsers = membership.CanViewUsers,
            initiatingUserId = initiatingUserId
        })
        );
    }
    public async Task<Paged<OrganizationMembership>> GetOrganizationMemberships(OrganizationMembershipFilter filter, string requestingUserId)
    {
        // The built query is compiled to SQL, and its rows are mapped as
        // PagedOrganizationMembership, whose TotalItems field supplies the paging total.
        var sql = Compile(OrganizationMembershipQueryBuilder.GetForUser(filter, requestingUserId));
        return await _connection.QueryPagedResourceAsync<PagedOrganizationMembership, OrganizationMembership>(sql, TransformAndFilterPagedSqlResultData);
    }
    private OrganizationMembership? TransformAndFilterPagedSqlResultData(OrganizationMembership oldModel)
    {
        // A row with Id 0 is returned as null instead of as a membership.
        if (oldModel.Id == 0)
        {
            return null;
        }
        // Decodes Name with LegacyEncoding.StringAsHtml and returns the same object it was given.
        oldModel.Name = LegacyEncoding.StringAsHtml.Decode(oldModel.Name);
        return oldModel;
    }
    /// <summary>
    /// Row shape for the paged query: the membership columns plus TotalItems, as IPagedSql
    /// requires.
    /// </summary>
    private class PagedOrganizationMembership : OrganizationMembership, IPagedSql
    {
        public int TotalItems { get; set; }
    }
}
