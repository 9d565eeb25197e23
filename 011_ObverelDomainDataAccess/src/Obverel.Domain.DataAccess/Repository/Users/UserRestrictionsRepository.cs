/*
 * Decides in one SQL query whether the user with a given UserNbr may see one entity, based on the
 * entity's SharedWith rows. An entity with no such rows is visible to everyone. Otherwise at least
 * one of its rows must name a group or an organization the user belongs to. Group membership is
 * read from the user's IssueVisibility JSON, and organization membership from
 * OrganizationsMembers.
 */
using Dapper;
using Obverel.Domain.DataAccess.Repository.Users.Interfaces;
using Obverel.Domain.Models.Restrictions;
using Microsoft.Extensions.Logging;
using System.Data;

namespace Obverel.Domain.DataAccess.Repository.Users;

public class UserRestrictionsRepository : DapperRepository, IUserRestrictionsRepository
{
	public UserRestrictionsRepository(IDbConnection connection, ILogger<DapperRepository> logger)
		: base(connection, logger)
	{
	}

	public async Task<bool> CanUserSeeRestrictedEntity(int userIid, RestrictedEntityType entityType, int entityId)
	{
		// Both final CTEs are aggregates without GROUP BY, so each returns exactly one row and the
		// CROSS APPLY yields a single value. As an example, take an entity shared with two
		// organizations where the user is in neither: EntityTypeCount is 2, RestrictionCount is 0,
		// and the method returns false. An entity with no rows gives IIF 1, which returns true. A
		// non-numeric ItemID or WithWhomID becomes NULL through TRY_CONVERT and matches nothing.
		return await _connection.ExecuteScalarAsync<int>(@";WITH GroupMembershipsCte
				AS
				(
					SELECT
						[u1].[UserID]
					FROM [Users] [u]
					CROSS APPLY OPENJSON(u.IssueVisibility, '$.GroupMemberships') WITH (UserNbr INT '$') [m]
					INNER JOIN [Users] [u1] ON [m].[UserNbr] = [u1].[UserNbr]
					WHERE
						[u].[UserNbr] = @UserIid
				),
				OrgMembershipsCte
				AS
				(
					SELECT
						[om].[OrganizationId]
					FROM [Users] [u]
					INNER JOIN [OrganizationsMembers] [om] ON [u].[UserID] = [om].[UserId]
					WHERE
						[u].[UserNbr] = @UserIid
				),
				RestrictionsCte
				AS
				(
					SELECT
						COUNT([sw].[SharedWithID]) AS [RestrictionCount]
					FROM [SharedWith] [sw]
					WHERE
						[sw].[Item] = @EntityType
						AND TRY_CONVERT(INT, [sw].[ItemID]) = @EntityId
						AND (
							(
								[sw].[WithWhom] = 'Group'
								AND [sw].[WithWhomID] IN (
									SELECT
										[UserID]
									FROM [GroupMembershipsCte]
								))
							OR (
								[sw].[WithWhom] = 'Organization'
								AND TRY_CONVERT(INT, [sw].[WithWhomID]) IN (
									SELECT
										[OrganizationId]
									FROM [OrgMembershipsCte]
								))
						)
				),
				EntityTypeCountCte
				AS
				(
					SELECT
						COUNT([sw].[SharedWithID]) [EntityTypeCount]
					FROM [SharedWith] [sw]
					WHERE
						[sw].[Item] = @EntityType
						AND TRY_CONVERT(INT, [sw].[ItemID]) = @EntityId
				)
				SELECT
					IIF([EntityTypeCount] > 0, [RestrictionCount], 1)
				FROM [RestrictionsCte]
				CROSS APPLY [EntityTypeCountCte]", new
		{
			UserIid = userIid,
			EntityType = RestrictionsRepository.GetEntityTypeName(entityType),
			EntityId = entityId
		}) > 0;
	}
}
