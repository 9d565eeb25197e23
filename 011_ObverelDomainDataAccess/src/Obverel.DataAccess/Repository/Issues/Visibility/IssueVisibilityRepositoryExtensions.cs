/*
 * Restricts a SqlKata issue query to the issues the current user may see. Unless the user is a
 * true admin, it appends a chain of visibility steps to the query and then inner joins the issue
 * table to the AllowedIssuesUnionCte on IssueNbr. Only rows whose issue number appears in that CTE
 * survive. The first overload packs loose arguments into an IssueVisibilityFilter and delegates to
 * the second.
 */
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Permissions;
using Obverel.Domain.Models.Issue.Visibility;
using SqlKata;
using System;

namespace Obverel.Domain.DataAccess.Repository.Issues.Visibility
{
    public static class IssueVisibilityExtensions
    {
        private const string _allowedIssueUnionCteTableName = "AllowedIssuesUnionCte";
        private const string _allowedIssueUnionCteAlias = "aiuc";
        /// <summary>
        /// Evaluates to "aiuc.IssueNbr", the CTE side of the final join.
        /// </summary>
        private static readonly string _allowedIssuesUnionAliasAndField = $"{_allowedIssueUnionCteAlias}.IssueNbr";

        public static Query WithIssueVisibility(
            this Query query,
            IssueVisibilitySettings settings,
            Status status = Status.All,
            int? issueNumber = null,
            bool shouldIncludeSubscriberAccess = true,
            string joinFieldOverride = null
        )
        {
            // With the defaults, this means all statuses, no single issue number, and subscriber
            // access included.
            return query.WithIssueVisibility(
            settings,
            new IssueVisibilityFilter
            {
                IssueNumber = issueNumber,
                Status = status,
                shouldIncludeSubscriberAccess = shouldIncludeSubscriberAccess
            },
            joinFieldOverride
            );
        }

        public static Query WithIssueVisibility(
            this Query query,
            IssueVisibilitySettings settings,
            IssueVisibilityFilter filter,
            string joinFieldOverride = null
        )
        {
            // A true admin is detected either by the permission flag or by a calculated
            // "IsTrueAdmin" entry set to true. Such a user gets the query back unchanged, with no
            // CTEs and no join, so every issue stays visible.
            if (settings.UserDetails.Permissions.Permissions.HasFlag(Permission.IsTrueAdmin) ||
                (settings.UserDetails.Permissions.CalculatedUserPermissions.TryGetValue(
                    "IsTrueAdmin",
                    out var isTrueAdmin
                ) && isTrueAdmin))
            {
                return query;
            }

            // A non-null override wins over the issue table name found in the query; it must name
            // the alias or table that carries IssueNbr.
            var issuesTableName = joinFieldOverride ?? query.GetIssuesTableIdentifier();

            // The visibility steps are added before the table-name check below. If that check
            // throws, the caller's query has already been modified.
            query.AddIssueVisibilityQueries(settings, filter);

            if (string.IsNullOrWhiteSpace(issuesTableName))
            {
                throw new Exception("The `Issues` table was not found as being part of the query or no override was specified.");
            }

            // THIS IS WHERE THE FINAL JOIN HAPPENS!! YAY!!
            query.Join(
                $"{_allowedIssueUnionCteTableName} AS {_allowedIssueUnionCteAlias}",
                _allowedIssuesUnionAliasAndField,
                $"{issuesTableName}.IssueNbr"
            );

            // SqlKata mutates the query in place, so this is the caller's own instance with the
            // CTEs and the join added.
            return query;
        }

        private static void AddIssueVisibilityQueries(
            this Query query,
            IssueVisibilitySettings settings,
            IssueVisibilityFilter filter
        )
        {
            // AddFinalQueryUnion is chained last, after every other visibility step, and it alone
            // receives the subscriber-access switch.
            query
                .AddGroupMembershipsQuery()
                .AddUserMetadataQuery()
                .AddOrganizationMembershipsQuery()
                .AddAssignedToQuery(filter)
                .AddNextActionQuery(settings, filter)
                .AddTasksAssignedToQuery(settings, filter)
                .AddSubmitterQuery(filter)
                .AddEntererQuery(filter)
                .AddKeyUserUnionQuery(settings)
                .AddSubscriberQueries(settings, filter)
                .AddInternalDepartmentQuery(settings, filter)
                .AddIssueAssociationViaOrganizationMembershipQuery(settings, filter)
                .AddProjectsDisabledQueries(settings, filter)
                .AddProjectsEnabledQueries(settings, filter)
                .AddFinalQueryUnion(settings, filter.shouldIncludeSubscriberAccess);
        }
    }
}
