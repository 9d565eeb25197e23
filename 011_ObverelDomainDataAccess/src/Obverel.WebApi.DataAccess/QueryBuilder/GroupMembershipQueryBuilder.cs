/*
 * Builds SqlKata queries that list which groups a user belongs to. Each GroupsMembers row is
 * joined twice to Users, once on UserId for the member and once on GroupId for the group, giving
 * pairs of user and group numbers. The paged variant wraps that query as a Memberships CTE and
 * pages over it.
 */
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.User.Filters;
using SqlKata;

namespace Obverel.Domain.DataAccess.QueryBuilder
{
	public static class GroupMembershipQueryBuilder
	{
		public static Query GetMembershipsForUserQuery(IntFilter userNumberFilter)
		{
			return new Query("GroupsMembers AS g")
				.Select("u.UserNbr AS UserNumber", "gu.UserNbr AS GroupNumber")
				.Join("Users AS u", "u.UserId", "g.UserId")
				.Join("Users AS gu", "gu.UserId", "g.GroupId")
				.DefaultIntFilter(userNumberFilter, "u.UserNbr");
		}

		public static Query GetPagedMembershipsForUserQuery(GroupMembershipFilter filter)
		{
			return new Query("Memberships AS m")
				.Select("m.*")
				.With("Memberships", GetMembershipsForUserQuery(filter.UserNumber))
				.AddPaging(filter);
		}
	}
}
