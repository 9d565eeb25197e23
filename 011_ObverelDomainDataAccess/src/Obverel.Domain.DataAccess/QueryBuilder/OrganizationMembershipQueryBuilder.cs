/*
 * Builds a paged query that lists the organizations a user belongs to. The user's primary
 * organization, read from Users, is UNION ALL'd with their other memberships from
 * OrganizationsMembers into a CTE named Memberships. Admin requests read the CTE directly. Other
 * requests join it to fnOrganizationsUserCanView for the requesting user.
 */
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Organization;
using SqlKata;

namespace Obverel.Domain.DataAccess.QueryBuilder;

public static class OrganizationMembershipQueryBuilder
{
    public static Query GetForUser(OrganizationMembershipFilter filter, string requestingUserId)
    {
        // The primary organization row hard-codes both permission flags and IsPrimary to 1, so its
        // columns line up with the membership rows in the union.
        var primaryOrganization = new Query("Users AS u")
            .Select("u.PrimaryOrganizationId AS Id", "o.OrganizationName AS Name")
            .SelectRaw("1 AS AllowIssueEditingWithEditPermissions")
            .SelectRaw("1 AS CanViewUsers")
            .SelectRaw("1 AS IsPrimary")
            .Join("Organizations AS o", "u.PrimaryOrganizationId", "o.OrganizationId")
            .DefaultIntFilter(filter.MemberUserNumber, "u.UserNbr");

        var membershipOrganizations = new Query("OrganizationsMembers AS om")
            .Select("om.OrganizationId AS Id", "o.OrganizationName AS Name",
                "om.AllowIssueEditingWithEditPermissions", "om.CanViewUsers")
            .SelectRaw("0 AS IsPrimary")
            .Join("Organizations AS o", "om.OrganizationId", "o.OrganizationId")
            .Join("Users AS u", "om.UserId", "u.UserID")
            .DefaultIntFilter(filter.MemberUserNumber, "u.UserNbr")
            .WhereColumns("u.PrimaryOrganizationId", "<>", "om.OrganizationId")
            .When(filter.IsUserAdmin, q =>
                q.Join("vwOrganizationMemberships AS v", "om.OrganizationId", "v.MemberOrgId")
                    .Where("v.UserID", requestingUserId));

        // Non-admins see only CTE rows whose Id matches an organization returned by
        // fnOrganizationsUserCanView(requestingUserId). Paging is applied last, to the outer
        // query.
        return new Query("Memberships AS m")
            .When(filter.IsUserAdmin, q => q.From("Memberships As m"),
                q => q.FromRaw("fnOrganizationsUserCanView(?) AS v", requestingUserId)
                    .Join("Memberships AS m", "m.Id", "v.OrganizationId"))
            .Select("m.*")
            .With("Memberships", primaryOrganization.UnionAll(membershipOrganizations))
            .AddPaging(filter);
    }
}
