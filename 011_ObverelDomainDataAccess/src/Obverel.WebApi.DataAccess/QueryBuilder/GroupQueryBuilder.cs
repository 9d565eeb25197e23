/*
 * Builds the SqlKata query and filters for group records, which are Users rows whose RecordType is
 * "Group". GetBaseQuery adds the projected columns to GetBaseQueryWithoutSelect. AddFilters layers
 * group-specific filters over AddBaseGroupFilters and expects the query to already carry the g, rr
 * and P aliases.
 */
using System;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.QueryBuilder;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models.Group;
using SqlKata;

namespace Obverel.Domain.DataAccess.QueryBuilder
{
	public static class GroupQueryBuilder
	{
		public static Query GetBaseQuery()
		{
			// IsRoundRobin is 1 only when a left-joined RoundRobin row exists with a nonzero Id,
			// so a group with no RoundRobin row gets 0. IsActive inverts Inactive, so Inactive 1
			// gives 0 and Inactive 0 gives 1.
			return GetBaseQueryWithoutSelect()
				.Select(
					"g.UserId AS Id",
					"g.DisplayName",
					"g.UserNbr as GroupNumber",
					"g.FirstName",
					"g.LastName",
					"g.EMail",
					"g.Pager as Sms",
					"g.Phone",
					"g.DepartmentID as DepartmentId",
					"g.PrimaryOrganizationId as PrimaryOrganizationId",
					"P.Permissions",
					"g.CreatedDate",
					"g.ModifiedDate"
				)
				.SelectRaw("IIF(ISNULL(rr.Id, 0) <> 0, 1, 0) as IsRoundRobin")
				.SelectRaw("IIF(g.UserTypeID = 1, 1, 0) as IsAgentOnly")
				.SelectRaw("IIF(g.Inactive <> 0, 0, 1) AS IsActive")
				.WithModifiedByUserNumber("g.ModifiedBy", "ModifiedByUserNumber")
				.WithCreatedByUserNumber("g.CreatedBy", "CreatedByUserNumber");
		}

		public static Query GetBaseQueryWithoutSelect()
		{
			return new Query("Users AS g")
				.Where("g.RecordType", "Group")
				.LeftJoin("RoundRobin AS rr", "g.UserNbr", "rr.GroupNbr")
				.LeftJoin("UserPermissions as P", "g.UserId", "P.UserId");
		}
		public static Query AddBaseGroupFilters<TSort>(
			this Query queryDefinition, BaseGroupFilter<TSort> filter)
			where TSort : Enum
		{
			// The IsActive filter repeats the computed expression instead of using its alias,
			// because SQL cannot refer to a select alias in WHERE. Id and DisplayName values pass
			// through LegacyEncoding encoders before they are compared.
			return queryDefinition
				.DefaultIntFilter(
					filter.PrimaryOrganizationId,
					"g.PrimaryOrganizationId")
				.DefaultBooleanFilterRaw(filter.IsActive, "IIF(g.Inactive <> 0, 0, 1) = ?")
				.DefaultStringFilter(
					filter.Id,
					"g.UserId",
					LegacyEncoding.StringAsDoubledApostropheHtml.Encode)
				.DefaultStringFilter(
					filter.DisplayName,
					"g.DisplayName",
					LegacyEncoding.DoubleApostropheAndGreaterThanLessThanSymbols.Encode);
		}
		public static Query AddFilters(
			this Query queryDefinition, GroupFilter filter)
		{
			// IsAgentOnly and IsRoundRobin also repeat their select expressions, so filter results
			// match the values that GetBaseQuery projects.
			return
            queryDefinition
				.AddBaseGroupFilters(filter)
				.DefaultBooleanFilterRaw(filter.IsAgentOnly, "IIF(g.UserTypeID = 1, 1, 0) = ?")
				.DefaultBooleanFilterRaw(filter.IsRoundRobin, "IIF(ISNULL(rr.Id, 0) <> 0, 1, 0) = ?")
				.DefaultIntFilter(
					filter.GroupNumber,
					"g.UserNbr")
				.WithCreatedByFilter(filter.CreatedByUserNumber)
				.DefaultDateFilter(
					filter.CreatedDate,
					"g.CreatedDate")
				.WithModifiedByFilter(filter.ModifiedByUserNumber)
				.DefaultDateFilter(
					filter.ModifiedDate,
					"g.ModifiedDate");
		}
	}
}
