/*
 * Manages a user's organization memberships: the primary organization comes from
 * Users.PrimaryOrganizationId, and further memberships are rows in OrganizationsMembers. Deletes
 * and inserts go through raw SQL batches with Dapper. The three read methods fill one SQL template
 * through string.Format with an optional filter or join, then pass the result to QueryMemberships,
 * which decodes names. IsUserInOrganization checks membership through the
 * vwOrganizationMemberships view.
 */
using System.Data;
using Dapper;
using Microsoft.Extensions.Logging;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models.Organization;

namespace Obverel.Domain.DataAccess.Repository;

/// <summary>
/// Reads and writes the organization memberships of a user ([OrganizationsMembers]; the primary organization is the user's
/// [PrimaryOrganizationId]). The memberships by user number are kept as in <see cref="GroupOrganizationMembershipRepository"/>.
/// </summary>
public class OrganizationMembershipRepository : GroupOrganizationMembershipRepository, IOrganizationMembershipRepository
{
    /// <summary>
    /// The deleted row Ids are captured with OUTPUT into a table variable and handed to the audit
    /// procedure in the same batch, since the table variable exists only within that batch.
    /// </summary>
    private const string _sqlToDeleteMembership = @"
            DECLARE @rowKeysDeleted ctAdminAuditHistory_RowKeys;
            DELETE OrganizationsMembers
                OUTPUT 'OrganizationsMembers' AS ChangedTable, DELETED.Id AS RowKey INTO @rowKeysDeleted
                WHERE UserId = @memberUserId AND OrganizationId = @organizationId;
            EXECUTE spAdminAuditHistory_SetInitiatingUserIdForDeletes @initiatingUserId, @rowKeysDeleted";
    /// <summary>
    /// IF NOT EXISTS makes repeated calls harmless. A new row gets both flags set to 1, matching
    /// how the primary row is reported in the query.
    /// </summary>
    private const string _sqlToAddPrimaryMembership = @"
            IF NOT EXISTS (SELECT 1 FROM OrganizationsMembers WHERE UserId = @userId AND OrganizationId = @organizationId)
                INSERT INTO OrganizationsMembers (UserId, OrganizationId, AllowIssueEditingWithEditPermissions, CanViewUsers, ModifiedBy)
                VALUES (@userId, @organizationId, 1, 1, @initiatingUserId)";
    /// <summary>
    /// The first branch always reports the primary organization with IsPrimary 1 and both flags 1.
    /// The second branch leaves that organization out so it is not listed twice. {0} adds a
    /// condition to the second branch only, and {1} joins after the CTE. No other braces may appear
    /// here because string.Format would read them.
    /// </summary>
    private const string _sqlToQueryMemberships = @"
            WITH Memberships AS (
                SELECT u.PrimaryOrganizationId AS Id, o.OrganizationName AS Name,
                       1 AS AllowIssueEditingWithEditPermissions, 1 AS CanViewUsers, 1 AS IsPrimary
                FROM Users AS u JOIN Organizations AS o ON u.PrimaryOrganizationId = o.OrganizationId
                WHERE u.UserNbr = @memberUserNumber
                UNION ALL
                SELECT om.OrganizationId AS Id, o.OrganizationName AS Name,
                       om.AllowIssueEditingWithEditPermissions, om.CanViewUsers, 0 AS IsPrimary
                FROM OrganizationsMembers AS om
                JOIN Organizations AS o ON om.OrganizationId = o.OrganizationId
                JOIN Users AS u ON om.UserId = u.UserID
                WHERE u.UserNbr = @memberUserNumber AND u.PrimaryOrganizationId <> om.OrganizationId {0})
            SELECT m.* FROM Memberships AS m {1} ORDER BY m.Name";
    /// <summary>
    /// Refers to om, so it narrows only the non-primary memberships. The member's primary
    /// organization is still returned.
    /// </summary>
    private const string _requestingUserIsMemberFilter =
        "AND EXISTS (SELECT 1 FROM vwOrganizationMemberships AS v WHERE v.MemberOrgId = om.OrganizationId AND v.UserID = @requestingUserId)";
    /// <summary>
    /// Joined to the combined rows, so it can also hide the member's primary organization.
    /// </summary>
    private const string _requestingUserCanViewJoin = "JOIN fnOrganizationsUserCanView(@requestingUserId) AS v ON v.OrganizationId = m.Id";
    private const string _sqlToTestMembership = @"
            SELECT CAST(COUNT(*) AS BIT) FROM vwOrganizationMemberships AS v
            JOIN Users AS u ON u.UserID = v.UserID
            WHERE u.UserNbr = @userIid AND v.MemberOrgId = @organizationIid";

    public OrganizationMembershipRepository(IDbConnection connection, ILogger<OrganizationMembershipRepository> logger) : base(connection, logger)
    {
    }

    public async Task RemoveOldPrimaryOrganizationFromMemberships(string memberUserId, int oldUserPrimaryOrganizationId, string initiatingUserId)
    {
        await _connection.ExecuteAsync(_sqlToDeleteMembership, new { memberUserId, organizationId = oldUserPrimaryOrganizationId, initiatingUserId });
    }

    public async Task RemoveOrganizationMemberships(string memberUserId, IEnumerable<OrganizationMembership> memberships, string initiatingUserId)
    {
        // Dapper runs the batch once for each element of the sequence, so each membership is
        // deleted and audited separately. An empty sequence executes nothing.
        await _connection.ExecuteAsync(_sqlToDeleteMembership,
            memberships.Select(membership => new { memberUserId, organizationId = membership.Id, initiatingUserId }));
    }

    public async Task SetNewPrimaryOrganizationAsPrimaryInMemberships(int newPrimaryOrganizationId, string initiatingUserId, string oldUserId)
    {
        // The membership is added for the user given as oldUserId.
        await _connection.ExecuteAsync(_sqlToAddPrimaryMembership, new { userId = oldUserId, organizationId = newPrimaryOrganizationId, initiatingUserId });
    }

    public Task<IEnumerable<OrganizationMembership>> GetOrganizationMemberships(int memberUserNumber) =>
        QueryMemberships(string.Format(_sqlToQueryMemberships, string.Empty, string.Empty), new { memberUserNumber });

    public Task<IEnumerable<OrganizationMembership>> GetOrganizationMembershipsRequestingUserCanSeeAsUserAdmin(int memberUserNumber, string requestingUserId) =>
        QueryMemberships(string.Format(_sqlToQueryMemberships, _requestingUserIsMemberFilter, string.Empty), new { memberUserNumber, requestingUserId });

    public Task<IEnumerable<OrganizationMembership>> GetOrganizationMembershipsRequestingUserCanSee(int memberUserNumber, string requestingUserId) =>
        QueryMemberships(string.Format(_sqlToQueryMemberships, string.Empty, _requestingUserCanViewJoin), new { memberUserNumber, requestingUserId });

    public async Task<bool> IsUserInOrganization(int userIid, int organizationIid)
    {
        return await _connection.ExecuteScalarAsync<bool>(_sqlToTestMembership, new { userIid, organizationIid });
    }

    private async Task<IEnumerable<OrganizationMembership>> QueryMemberships(string sql, object parameters)
    {
        // Names are decoded with LegacyEncoding.StringAsHtml. ToList makes the decode run once,
        // before the result is returned.
        return (await _connection.QueryAsync<OrganizationMembership>(sql, parameters)).Select(membership =>
        {
            membership.Name = LegacyEncoding.StringAsHtml.Decode(membership.Name);
            return membership;
        }).ToList();
    }
}
