/*
 * Builds a SqlKata query whose common table expressions together list the issue numbers that the
 * user passed as the @UserId parameter may see. The base CTEs are UserMetadata,
 * GroupMembershipsCte and OrganizationMembershipsCte. Per-role CTEs (assigned to, next action,
 * tasks, submitter, enterer) build on them and merge into KeyUserIssuesCte. Department,
 * organization and project CTEs feed ProjectsAndDepartmentCte, and subscription rows feed
 * CombinedNotificationCte, before AddFinalQueryUnion merges everything into AllowedIssuesUnionCte.
 * Each CTE refers to others by name, and SQL Server only lets a CTE refer to ones declared earlier
 * in the same WITH list, so the callers' order of these extension calls matters.
 */
namespace Obverel.Domain.DataAccess.Repository.Issues.Visibility;

using SqlKata;
using System;
using Obverel.Domain.Models.Issue.Visibility;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.Models.Permissions;
using System.Collections.Generic;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Extensions;
using System.Runtime.CompilerServices;
using Obverel.Domain.Common.ExtensionMethods;
using System.Text.RegularExpressions;
using System.Linq;

/// <summary>
/// Every issue query here filters through AddIssueFilters, which writes raw SQL against the alias
/// i, so each builder aliases the Issues table as i.
/// </summary>
internal static class IssueVisibilityQueryBuilder
{
    /// <summary>
    /// The conditions mirror where ProjectsAndDepartmentCte is defined: AddProjectsEnabledQueries
    /// adds it whenever UseProjects is set, and AddProjectsDisabledQueries adds it when projects
    /// are off but ViewAllDepartmentIssues is held, so "ViewAll or UseProjects" is exactly when the
    /// name exists. The subscriber branch takes shouldIncludeSubscriberAccess as a separate
    /// argument, so it has to agree with the filter flag given to AddSubscriberQueries, or the
    /// union names a CTE that was never declared.
    /// </summary>
    public static Query AddFinalQueryUnion(this Query query, IssueVisibilitySettings settings, bool shouldIncludeSubscriberAccess)
    {
        // UNION ALL keeps duplicates, so an issue reached through both key-user roles and a
        // subscription appears once per route in AllowedIssuesUnionCte.
        return query.With(
            "AllowedIssuesUnionCte",
            new Query("KeyUserIssuesCte AS k")
            .Select("k.IssueNbr")
            .When(
                settings.UserDetails.Permissions.Permissions.HasFlag(Permission.ViewAllDepartmentIssues) || settings.FeatureVisibility.UseProjects,
                q =>
                {
                    return q.UnionAll(new Query("ProjectsAndDepartmentCte AS pd").Select("pd.IssueNbr"));
                }
            )
            .When(
                settings.FeatureVisibility.AllowEmailDistNote && shouldIncludeSubscriberAccess,
                qSubs => qSubs.UnionAll(new Query("CombinedNotificationCte AS s").Select("s.IssueNbr"))
            )
        );
    }

    /// <summary>
    /// With projects on, ProjectAssociationCte yields one row per issue, project member and
    /// matching group membership. The inner join to Projects drops issues without a project, and
    /// the left joins can repeat an issue once per member.
    /// HasAccessToIssueViaDirectProjectRelationship is 1 when any of the user's membership ids
    /// equals the project manager or a member. InternalOrganizationsWithProjectsCte then left joins
    /// every filtered issue to IssueAssociationCte and ProjectAssociationCte. COALESCE turns
    /// missing flags into 0, and the bitwise OR gives HasAccessToIssueViaOrganization when either
    /// the issue's or the project's organization is viewable. Both CTEs need GroupMembershipsCte,
    /// OrganizationMembershipsCte, IssueAssociationCte and InternalDepartmentsCte already declared.
    /// </summary>
    public static Query AddProjectsEnabledQueries(this Query query, IssueVisibilitySettings settings, IssueVisibilityFilter filter)
    {
        // The two ProjectsAndDepartmentCte branches have complementary ViewAllDepartmentIssues
        // conditions, so only one definition is ever added. Each starts from a direct project
        // relationship and ORs in extra access chosen by EditProjects and by the internal
        // organization and department flags. For example, without ViewAll but with EditProjects,
        // outside the internal primary organization and inside an internal department, a row
        // passes when it has a direct relationship or when it has a project and the department
        // flag is 1. An issue in the user's department with no project is then excluded. With
        // ViewAll and EditProjects but neither internal flag, only direct relationships count.
        return query
            .When(
                settings.FeatureVisibility.UseProjects,
                q => q.With(
                    "ProjectAssociationCte",
                    new Query("Issues AS i")
                        .Join("Projects AS p", "i.ProjectID", "p.ProjectID", type: "inner join")
                        .LeftJoin("ProjectsMembers AS pm", "p.ProjectID", "pm.ProjectID")
                        .LeftJoin("GroupMembershipsCte AS gm", j => j.WhereRaw("[gm].[MemberId] IN ([p].[ProjectManagerIid], [pm].[UserIid])"))
                        .LeftJoin("OrganizationMembershipsCte AS om", "om.MemberOrganizationId", "p.OrganizationID")
                        .LeftJoin("Users AS manager", "manager.UserNbr", "p.ProjectManagerIid")
                        .LeftJoin("Users AS member", "member.UserNbr", "pm.UserIid")
                        .AddIssueFilters(filter)
                        .Select("i.IssueNbr")
                        .SelectRaw("IIF(COALESCE([p].[ProjectID], 0) <> 0, 1, 0) [IssueHasProject]")
                        .SelectRaw("IIF(COALESCE([p].[Exclusive], 0) <> 0, 1, 0) [IsProjectExclusive]")
                        .SelectRaw("IIF([gm].[MemberId] IS NOT NULL, 1, 0) [HasAccessToIssueViaDirectProjectRelationship]")
                        .SelectRaw("IIF([om].[MemberOrganizationId] IS NOT NULL, 1, 0) [HasAccessToIssueViaProjectOrganization]")
                ).With(
                    "InternalOrganizationsWithProjectsCte",
                    new Query("Issues AS i")
                        .LeftJoin("IssueAssociationCte AS ia", "ia.IssueNbr", "i.IssueNbr")
                        .LeftJoin("ProjectAssociationCte AS pa", "pa.IssueNbr", "i.IssueNbr")
                        .AddIssueFilters(filter)
                        .SelectRaw("COALESCE([i].[IssueNbr], 0) [IssueNbr]")
                        .SelectRaw("COALESCE([pa].[IssueHasProject], 0) [IssueHasProject]")
                        .SelectRaw("COALESCE([pa].[IsProjectExclusive], 0) [IsProjectExclusive]")
                        .SelectRaw("COALESCE([pa].[HasAccessToIssueViaDirectProjectRelationship], 0) [HasAccessToIssueViaDirectProjectRelationship]")
                        .SelectRaw("COALESCE([ia].[HasAccessToIssueViaIssueOrganization], 0) [HasAccessToIssueViaIssueOrganization]")
                        .SelectRaw("COALESCE([pa].[HasAccessToIssueViaProjectOrganization], 0) [HasAccessToIssueViaProjectOrganization]")
                        .SelectRaw("COALESCE([pa].[HasAccessToIssueViaProjectOrganization], 0) | COALESCE([ia].[HasAccessToIssueViaIssueOrganization], 0) [HasAccessToIssueViaOrganization]")
                )
            )
            .When(
                settings.FeatureVisibility.UseProjects && !settings.UserDetails.Permissions.Permissions.HasFlag(Permission.ViewAllDepartmentIssues),
                q => q.With(
                    "ProjectsAndDepartmentCte",
                    new Query("Issues AS i")
                        .LeftJoin("InternalDepartmentsCte AS id", "id.IssueNbr", "i.IssueNbr")
                        .LeftJoin("InternalOrganizationsWithProjectsCte AS io", "io.IssueNbr", "i.IssueNbr")
                        .Select("i.IssueNbr")
                        .AddIssueFilters(filter)
                        .Where(w =>
                            w.WhereRaw("COALESCE([io].[HasAccessToIssueViaDirectProjectRelationship], 0) = 1")
                            .When(
                                settings.UserDetails.Permissions.Permissions.HasFlag(Permission.EditProjects) && !settings.UserDetails.IsInInternalPrimaryOrganization && !settings.UserDetails.IsInInternalDepartment,
                                ww => ww.OrWhereRaw("COALESCE([IssueHasProject], 0) = 1")
                            )
                            .When(
                                settings.UserDetails.Permissions.Permissions.HasFlag(Permission.EditProjects) && !settings.UserDetails.IsInInternalPrimaryOrganization && settings.UserDetails.IsInInternalDepartment,
                                ww => ww.OrWhere(ow => ow.WhereRaw("COALESCE([io].[IssueHasProject], 0) = 1").WhereRaw("COALESCE([id].[HasAccessToIssueViaDepartment], 0) = 1"))
                            )
                            .When(
                                settings.UserDetails.Permissions.Permissions.HasFlag(Permission.EditProjects) && settings.UserDetails.IsInInternalPrimaryOrganization && !settings.UserDetails.IsInInternalDepartment,
                                ww => ww.OrWhere(ow => ow.WhereRaw("COALESCE([io].[IssueHasProject], 0) = 1").WhereRaw("COALESCE([io].[HasAccessToIssueViaOrganization], 0) = 1"))
                            )
                            .When(
                                settings.UserDetails.Permissions.Permissions.HasFlag(Permission.EditProjects) && settings.UserDetails.IsInInternalPrimaryOrganization && settings.UserDetails.IsInInternalDepartment,
                                ww => ww.OrWhere(ow => ow.WhereRaw("COALESCE([io].[IssueHasProject], 0) = 1").WhereRaw("COALESCE([io].[HasAccessToIssueViaOrganization], 0) = 1").WhereRaw("COALESCE([id].[HasAccessToIssueViaDepartment], 0) = 1"))
                            )
                        )
                )
            )
            .When(
                settings.FeatureVisibility.UseProjects && settings.UserDetails.Permissions.Permissions.HasFlag(Permission.ViewAllDepartmentIssues),
                q => q.With(
                    "ProjectsAndDepartmentCte",
                    new Query("Issues AS i")
                        .Select("i.IssueNbr")
                        .LeftJoin("InternalDepartmentsCte AS id", "id.IssueNbr", "i.IssueNbr")
                        .LeftJoin("InternalOrganizationsWithProjectsCte AS io", "io.IssueNbr", "i.IssueNbr")
                        .AddIssueFilters(filter)
                        .Where(w =>
                            w.WhereRaw("COALESCE([io].[HasAccessToIssueViaDirectProjectRelationship], 0) = 1")
                            .When(
                                !settings.UserDetails.Permissions.Permissions.HasFlag(Permission.EditProjects) && !settings.UserDetails.IsInInternalPrimaryOrganization && !settings.UserDetails.IsInInternalDepartment,
                                ww => ww.OrWhere(
                                    www => www.WhereRaw("COALESCE([io].[IssueHasProject], 0) = 0")
                                    .OrWhere(ow => ow.WhereRaw("COALESCE([io].[IssueHasProject], 0) = 1").WhereRaw("COALESCE([io].[IsProjectExclusive], 0) = 0"))
                                )
                            )
                            .When(
                                !settings.UserDetails.Permissions.Permissions.HasFlag(Permission.EditProjects) && !settings.UserDetails.IsInInternalPrimaryOrganization && settings.UserDetails.IsInInternalDepartment,
                                ww => ww.OrWhere(
                                    www => www.WhereRaw("COALESCE([io].[IssueHasProject], 0) = 0")
                                    .OrWhere(ow => ow.WhereRaw("COALESCE([io].[IssueHasProject], 0) = 1").WhereRaw("COALESCE([io].[IsProjectExclusive], 0) = 0"))
                                    .WhereRaw("COALESCE([id].[HasAccessToIssueViaDepartment], 0) = 1")
                                )
                            )
                            .When(
                                !settings.UserDetails.Permissions.Permissions.HasFlag(Permission.EditProjects) && settings.UserDetails.IsInInternalPrimaryOrganization && !settings.UserDetails.IsInInternalDepartment,
                                ww => ww.OrWhere(
                                    www => www.Where(
                                        wwww => wwww.Where(
                                            wwwww => wwwww.WhereRaw("COALESCE([io].[IssueHasProject], 0) = 1")
                                            .WhereRaw("COALESCE([io].[IsProjectExclusive], 0) = 0 ")
                                            .WhereRaw("COALESCE([io].[HasAccessToIssueViaProjectOrganization], 0) = 1")
                                        )
                                        .OrWhereRaw("COALESCE([io].[IssueHasProject], 0) = 0")
                                        .OrWhereRaw("COALESCE([io].[IsProjectExclusive], 0) = 0")
                                    )
                                    .WhereRaw("COALESCE([io].[HasAccessToIssueViaIssueOrganization], 0) = 1")
                                )
                            )
                            .When(
                                !settings.UserDetails.Permissions.Permissions.HasFlag(Permission.EditProjects) && settings.UserDetails.IsInInternalPrimaryOrganization && settings.UserDetails.IsInInternalDepartment,
                                ww => ww.OrWhere(
                                    www => www.Where(
                                        wwww => wwww.Where(
                                            wwwww => wwwww.WhereRaw("COALESCE([io].[IssueHasProject], 0) = 1")
                                            .WhereRaw("COALESCE([io].[IsProjectExclusive], 0) = 0 ")
                                            .WhereRaw("COALESCE([io].[HasAccessToIssueViaProjectOrganization], 0) = 1")
                                        )
                                        .OrWhereRaw("COALESCE([io].[IssueHasProject], 0) = 0")
                                        .OrWhereRaw("COALESCE([io].[IsProjectExclusive], 0) = 0")
                                    )
                                    .WhereRaw("COALESCE([id].[HasAccessToIssueViaDepartment], 0) = 1")
                                    .WhereRaw("COALESCE([io].[HasAccessToIssueViaIssueOrganization], 0) = 1")
                                )
                            )
                            .When(
                                settings.UserDetails.Permissions.Permissions.HasFlag(Permission.EditProjects) && !settings.UserDetails.IsInInternalPrimaryOrganization && settings.UserDetails.IsInInternalDepartment,
                                ww => ww.OrWhereRaw("COALESCE([id].[HasAccessToIssueViaDepartment], 0) = 1")
                            )
                            .When(
                                settings.UserDetails.Permissions.Permissions.HasFlag(Permission.EditProjects) && settings.UserDetails.IsInInternalPrimaryOrganization && !settings.UserDetails.IsInInternalDepartment,
                                ww => ww.OrWhereRaw("COALESCE([io].[HasAccessToIssueViaOrganization], 0) = 1")
                            )
                            .When(
                                settings.UserDetails.Permissions.Permissions.HasFlag(Permission.EditProjects) && settings.UserDetails.IsInInternalPrimaryOrganization && settings.UserDetails.IsInInternalDepartment,
                                ww => ww.OrWhere(
                                    www => www.WhereRaw("COALESCE([io].[HasAccessToIssueViaOrganization], 0) = 1")
                                    .WhereRaw("COALESCE([id].[HasAccessToIssueViaDepartment], 0) = 1")
                                )
                            )
                        )
                )
            );
    }

    /// <summary>
    /// Only does anything when projects are off and the user holds ViewAllDepartmentIssues, the one
    /// case where AddProjectsEnabledQueries adds nothing yet AddFinalQueryUnion still reads
    /// ProjectsAndDepartmentCte. If the user is in neither the internal primary organization nor an
    /// internal department, none of the three filters is added. Every issue passing AddIssueFilters
    /// is then included. In the remaining cases the department flag, the issue organization flag,
    /// or both must be 1.
    /// </summary>
    public static Query AddProjectsDisabledQueries(this Query query, IssueVisibilitySettings settings, IssueVisibilityFilter filter)
    {
        // Both When calls share one condition; the first declares
        // InternalOrganizationsWithoutProjectsCte so that the second can left join it by name.
        return query
            .When(
                !settings.FeatureVisibility.UseProjects && settings.UserDetails.Permissions.Permissions.HasFlag(Permission.ViewAllDepartmentIssues),
                q => q.With("InternalOrganizationsWithoutProjectsCte", new Query("IssueAssociationCte AS ia").Select("ia.IssueNbr").SelectRaw("IIF(COALESCE([ia].[HasAccessToIssueViaIssueOrganization], 0) = 1, 1, 0) [HasAccessToIssueViaIssueOrganization]"))
            )
            .When(
                !settings.FeatureVisibility.UseProjects && settings.UserDetails.Permissions.Permissions.HasFlag(Permission.ViewAllDepartmentIssues),
                q => q.With(
                    "ProjectsAndDepartmentCte",
                    new Query("Issues AS i").Select("i.IssueNbr")
                        .LeftJoin("InternalDepartmentsCte AS id", "id.IssueNbr", "i.IssueNbr")
                        .LeftJoin("InternalOrganizationsWithoutProjectsCte AS io", "io.IssueNbr", "i.IssueNbr")
                        .AddIssueFilters(filter)
                        .When(
                            !settings.UserDetails.IsInInternalPrimaryOrganization && settings.UserDetails.IsInInternalDepartment,
                            w => w.WhereRaw("COALESCE([id].[HasAccessToIssueViaDepartment], 0) = 1")
                        )
                        .When(
                            settings.UserDetails.IsInInternalPrimaryOrganization && !settings.UserDetails.IsInInternalDepartment,
                            w => w.WhereRaw("COALESCE([io].[HasAccessToIssueViaIssueOrganization], 0) = 1")
                        )
                        .When(
                            settings.UserDetails.IsInInternalPrimaryOrganization && settings.UserDetails.IsInInternalDepartment,
                            w => w.WhereRaw("COALESCE([id].[HasAccessToIssueViaDepartment], 0) = 1")
                            .WhereRaw("COALESCE([io].[HasAccessToIssueViaIssueOrganization], 0) = 1")
                        )
                )
            );

    }


    /// <summary>
    /// Each filtered issue gets HasAccessToIssueViaIssueOrganization = 1 when its OrganizationID
    /// appears in OrganizationMembershipsCte, else 0, because of the left join. If that CTE lists
    /// an organization twice, the issue row repeats. This CTE feeds both the projects-enabled and
    /// projects-disabled organization CTEs, so it must be added before either.
    /// </summary>
    public static Query AddIssueAssociationViaOrganizationMembershipQuery(this Query query, IssueVisibilitySettings settings, IssueVisibilityFilter filter)
    {
        return query.With(
            "IssueAssociationCte",
            new Query("Issues AS i")
            .Select("i.IssueNbr")
            .SelectRaw("IIF([om].[MemberOrganizationId] IS NOT NULL, 1, 0) [HasAccessToIssueViaIssueOrganization]")
            .LeftJoin("OrganizationMembershipsCte AS om", "om.MemberOrganizationId", "i.OrganizationID")
            .AddIssueFilters(filter)
        );
    }

    /// <summary>
    /// When the user has a non-zero department, an issue matches if the department is taken from
    /// the submitter and vSubmitterDepartmentIid equals the user's DepartmentID. Otherwise it
    /// matches if RespDeptID equals it, or, when RespDeptID is null or 0, if the assignee's
    /// department does. Example: RespDeptID 0, assignee department 5, user department 5 gives a
    /// match. OUTER APPLY attaches the UserMetadata row to every issue. The comparison uses
    /// DepartmentID read from Users, while the branch is chosen by the DepartmentId value in
    /// settings.
    /// </summary>
    public static Query AddInternalDepartmentQuery(this Query query, IssueVisibilitySettings settings, IssueVisibilityFilter filter)
    {
        // A null DepartmentId counts as 0 through GetValueOrDefault. In that case the placeholder
        // CTE keeps the name valid for the later left joins: its single row has a NULL IssueNbr,
        // which equals nothing, so every issue gets a department flag of 0 through COALESCE.
        return query
            .When(
                settings.UserDetails.DepartmentId.GetValueOrDefault() != 0,
                q => q.With(
                    "InternalDepartmentsCte",
                    new Query("Issues AS i")
                        .Join("UserMetadata AS m", j => j, "OUTER APPLY")
                        .AddIssueFilters(filter)
                        .When(
                            settings.FeatureVisibility.IsDepartmentBasedOnSubmitter,
                            w => w.WhereRaw("[i].[vSubmitterDepartmentIid] = [m].[DepartmentID]"),
                            w => w.WhereRaw("([i].[RespDeptID] = [m].[DepartmentID] OR (COALESCE([i].[RespDeptID], 0) = 0 AND [i].[vAssigneeDepartmentIid] = [m].[DepartmentID]))")
                        )
                        .Select("i.IssueNbr")
                        .SelectRaw("CONVERT(BIT, 1) [HasAccessToIssueViaDepartment]")
                ),
                q => q.With(
                    "InternalDepartmentsCte",
                    new Query()
                        .SelectRaw("NULL [IssueNbr]")
                        .SelectRaw("0 [HasAccessToIssueViaDepartment]")
                )
            );
    }

    /// <summary>
    /// Adds CombinedNotificationCte only when the email distribution feature is on and the filter
    /// asks for subscriber access. Both must also hold in AddFinalQueryUnion's arguments for the
    /// union to read it.
    /// </summary>
    public static Query AddSubscriberQueries(this Query query, IssueVisibilitySettings settings, IssueVisibilityFilter filter)
    {
        return query.When(
            settings.FeatureVisibility.AllowEmailDistNote && filter.shouldIncludeSubscriberAccess,
            t => t.AddGenericSubscriberCtes(settings, filter)
        );
    }

    /// <summary>
    /// Union with false emits plain UNION, so KeyUserIssuesCte holds each issue number once even
    /// when the user is, say, both submitter and assignee. The UseNextActionBy and UseTasks
    /// conditions must match those in AddNextActionQuery and AddTasksAssignedToQuery, which declare
    /// the optional CTEs read here.
    /// </summary>
    public static Query AddKeyUserUnionQuery(this Query query, IssueVisibilitySettings settings) => query
        .With(
            "KeyUserIssuesCte",
            new Query("AssignedToCte AS a")
            .Select("a.IssueNbr")
            .When(
                settings.FeatureVisibility.UseNextActionBy,
                q => q.Union(new Query("NextActionCte AS n").Select("n.IssueNbr"), false)
            )
            .When(
                settings.FeatureVisibility.UseTasks,
                q => q.Union(new Query("TasksAssignedToCte AS t").Select("t.IssueNbr"), false)
            )
            .Union(new Query("SubmitterCte AS s").Select("s.IssueNbr"), false)
            .Union(new Query("EntererCte AS e").Select("e.IssueNbr"), false)
        );

    /// <summary>
    /// The ids come from the $.GroupMemberships array in the user's IssueVisibility JSON column.
    /// AssignedTo, NextAction, Tasks, project and subscription CTEs all join on MemberId.
    /// </summary>
    public static Query AddGroupMembershipsQuery(this Query query)
    {
        // OUTER APPLY keeps the user row even when the JSON or the path is missing, yielding one
        // NULL MemberId that matches no join. A non-numeric array element makes CONVERT to INT
        // raise an error when the query runs.
        Query memberships = new Query()
            .FromRaw("Users AS u OUTER APPLY OPENJSON(u.IssueVisibility, '$.GroupMemberships') AS m")
            .SelectRaw("CONVERT(INT, [m].[Value]) [MemberId]")
            .WhereRaw("[u].[UserID] = @UserId");

        // @UserId is written into the raw SQL rather than bound here, so whoever executes the
        // final query must supply that parameter.
        return query.With("GroupMembershipsCte", memberships);
    }


    public static Query AddUserMetadataQuery(this Query query)
    {
        // SqlKata expands the braces into two columns, u.UserNbr and u.DepartmentID.
        var query2 = new Query("Users AS u").Select("u.{UserNbr, DepartmentID}").WhereRaw("[u].[UserID] = @UserId");

        return query.With("UserMetadata", query2);
    }

    public static Query AddOrganizationMembershipsQuery(this Query query)
    {
        var query2 = new Query()
            .FromRaw("[fnOrganizationsUserCanView](@UserId) om")
            .Select("om.OrganizationID AS MemberOrganizationId");

        return query.With("OrganizationMembershipsCte", query2);
    }

    /// <summary>
    /// Matches issues whose AssignedToIid equals any group membership id. An issue repeats if the
    /// same id appears twice in the JSON array, but KeyUserIssuesCte's UNION removes such repeats.
    /// </summary>
    public static Query AddAssignedToQuery(this Query query, IssueVisibilityFilter filter)
    {
        var assignedToQuery = new Query("GroupMembershipsCte AS gm")
            .Join("Issues AS i", "i.AssignedToIid", "gm.MemberId", type: "inner join")
            .AddIssueFilters(filter)
            .Select("i.IssueNbr");

        return query.With("AssignedToCte", assignedToQuery);
    }

    /// <summary>
    /// The query object is built unconditionally but registered only when UseNextActionBy is on,
    /// the same switch AddKeyUserUnionQuery uses before reading NextActionCte.
    /// </summary>
    public static Query AddNextActionQuery(this Query query, IssueVisibilitySettings settings, IssueVisibilityFilter filter)
    {
        var nextActionQuery = new Query("GroupMembershipsCte AS gm")
            .Join("Issues AS i", "i.NextActionedToIid", "gm.MemberId", type: "inner join")
            .AddIssueFilters(filter)
            .Select("i.IssueNbr");

        return query.When(
            settings.FeatureVisibility.UseNextActionBy,
            q => q.With("NextActionCte", nextActionQuery)
        );
    }

    /// <summary>
    /// Joining Issues lets AddIssueFilters apply the status and issue-number filters to task rows.
    /// GroupBy collapses several assigned tasks on one issue into a single row. The CTE exists only
    /// when UseTasks is on, matching AddKeyUserUnionQuery.
    /// </summary>
    public static Query AddTasksAssignedToQuery(this Query query, IssueVisibilitySettings settings, IssueVisibilityFilter filter)
    {
        var tasksAssignedToQuery = new Query("GroupMembershipsCte AS gm")
            .Join("IssuesTasks AS it", "it.AssignedToIid", "gm.MemberId", type: "inner join")
            .Join("Issues AS i", "i.IssueNbr", "it.IssueNbr", type: "inner join")
            .AddIssueFilters(filter)
            .Select("it.IssueNbr")
            .GroupBy("it.IssueNbr");

        return query.When(
            settings.FeatureVisibility.UseTasks,
            q => q.With("TasksAssignedToCte", tasksAssignedToQuery)
        );
    }

    /// <summary>
    /// Joins on the user's own UserNbr rather than on group membership ids, so only issues this
    /// user submitted match.
    /// </summary>
    public static Query AddSubmitterQuery(this Query query, IssueVisibilityFilter filter)
    {
        var submitterQuery = new Query("UserMetadata AS m")
            .Join("Issues AS i", "i.SubmittedByIid", "m.UserNbr", type: "inner join")
            .AddIssueFilters(filter)
            .Select("i.IssueNbr");

        return query.With("SubmitterCte", submitterQuery);
    }

    /// <summary>
    /// Like SubmitterCte, but matches on EnteredByIid against the user's UserNbr.
    /// </summary>
    public static Query AddEntererQuery(this Query query, IssueVisibilityFilter filter)
    {
        Query entererQuery = new Query("UserMetadata AS m")
            .Join("Issues AS i", "i.EnteredByIid", "m.UserNbr", type: "inner join")
            .AddIssueFilters(filter)
            .Select("i.IssueNbr");

        return query.With("EntererCte", entererQuery);
    }

    /// <summary>
    /// Each UNION ALL branch joins the subscriptions of the user's group memberships to issues
    /// through a different column chosen by TypeIid. Rows with TypeIid 2 match the issue number, 3
    /// the submitter or assignee department depending on the setting, and 4 the organization. Types
    /// 5 to 9 match type and subtypes, 10 the priority and 11 the location. The join condition
    /// holds TypeIid, which for an inner join filters just as a WHERE would. Type 13 goes through
    /// ServiceLevelIssues only with UseSla, and type 14 matches ProjectID only with UseProjects.
    /// Duplicates are kept across branches.
    /// </summary>
    public static Query AddGenericSubscriberCtes(this Query query, IssueVisibilitySettings settings, IssueVisibilityFilter filter)
    {
        return query
            .With(
                "CombinedNotificationCte",
                new Query("Subscriptions AS s")
                .Join("GroupMembershipsCte AS gmcte", "gmcte.MemberId", "s.UserIid", type: "inner join")
                .Join(
                    "Issues AS i",
                    j => j.WhereRaw("s.TypeIid = 2").On("i.IssueNbr", "s.ValueIid"),
                    "inner join")
                .Select("i.IssueNbr")
            .AddIssueFilters(filter)
            .UnionAll(
                new Query("Subscriptions AS s")
                .Join("GroupMembershipsCte AS gmcte", "gmcte.MemberId", "s.UserIid", type: "inner join")
                .Join(
                    "Issues AS i",
                    j => j.WhereRaw("s.TypeIid = 3").On(settings.FeatureVisibility.IsDepartmentBasedOnSubmitter ? "i.vSubmitterDepartmentIid" : "i.vAssigneeDepartmentIid", "s.ValueIid"),
                    "inner join")
                .Select("i.IssueNbr")
                .AddIssueFilters(filter)
            )
            .UnionAll(
                new Query("Subscriptions AS s")
                .Join("GroupMembershipsCte AS gmcte", "gmcte.MemberId", "s.UserIid", type: "inner join")
                .Join(
                    "Issues AS i",
                    j => j.WhereRaw("s.TypeIid = 4").On("i.OrganizationID", "s.ValueIid"),
                    "inner join")
                .Select("i.IssueNbr")
                .AddIssueFilters(filter)
            )
            .UnionAll(
                new Query("Subscriptions AS s")
                .Join("GroupMembershipsCte AS gmcte", "gmcte.MemberId", "s.UserIid", type: "inner join")
                .Join(
                    "Issues AS i",
                    j => j.WhereRaw("s.TypeIid = 5").On("i.IssueTypeID", "s.ValueIid"),
                    "inner join")
                .Select("i.IssueNbr")
                .AddIssueFilters(filter)
            )
            .UnionAll(
                new Query("Subscriptions AS s")
                .Join("GroupMembershipsCte AS gmcte", "gmcte.MemberId", "s.UserIid", type: "inner join")
                .Join(
                    "Issues AS i",
                    j => j.WhereRaw("s.TypeIid = 6").On("i.IssueSubTypeID", "s.ValueIid"),
                    "inner join")
                .Select("i.IssueNbr")
                .AddIssueFilters(filter)
            )
            .UnionAll(
                new Query("Subscriptions AS s")
                .Join("GroupMembershipsCte AS gmcte", "gmcte.MemberId", "s.UserIid", type: "inner join")
                .Join(
                    "Issues AS i",
                    j => j.WhereRaw("s.TypeIid = 7").On("i.IssueSubType2ID", "s.ValueIid"),
                    "inner join")
                .Select("i.IssueNbr")
                .AddIssueFilters(filter)
            )
            .UnionAll(
                new Query("Subscriptions AS s")
                .Join("GroupMembershipsCte AS gmcte", "gmcte.MemberId", "s.UserIid", type: "inner join")
                .Join(
                    "Issues AS i",
                    j => j.WhereRaw("s.TypeIid = 8").On("i.IssueSubType3ID", "s.ValueIid"),
                    "inner join")
                .Select("i.IssueNbr")
                .AddIssueFilters(filter)
            )
            .UnionAll(
                new Query("Subscriptions AS s")
                .Join("GroupMembershipsCte AS gmcte", "gmcte.MemberId", "s.UserIid", type: "inner join")
                .Join(
                    "Issues AS i",
                    j => j.WhereRaw("s.TypeIid = 9").On("i.IssueSubType4ID", "s.ValueIid"),
                    "inner join")
                .Select("i.IssueNbr")
                .AddIssueFilters(filter)
            )
            .UnionAll(
                new Query("Subscriptions AS s")
                .Join("GroupMembershipsCte AS gmcte", "gmcte.MemberId", "s.UserIid", type: "inner join")
                .Join(
                    "Issues AS i",
                    j => j.WhereRaw("s.TypeIid = 10").On("i.PriorityID", "s.ValueIid"),
                    "inner join")
                .Select("i.IssueNbr")
                .AddIssueFilters(filter)
            )
            .UnionAll(
                new Query("Subscriptions AS s")
                .Join("GroupMembershipsCte AS gmcte", "gmcte.MemberId", "s.UserIid", type: "inner join")
                .Join(
                    "Issues AS i",
                    j => j.WhereRaw("s.TypeIid = 11").On("i.LocationIid", "s.ValueIid"),
                    "inner join")
                .Select("i.IssueNbr")
                .AddIssueFilters(filter)
            )
            .When(
                settings.FeatureVisibility.UseSla,
                q => q.UnionAll(
                    new Query("Subscriptions AS s")
                    .Join("GroupMembershipsCte AS gmcte", "gmcte.MemberId", "s.UserIid", type: "inner join")
                    .Join(
                        "ServiceLevelIssues AS sli",
                        j => j.WhereRaw("s.TypeIid = 13").On("sli.SLAID", "s.ValueIid"),
                        "inner join")
                    .Join(
                        "Issues AS i",
                        j => j.On("i.IssueNbr", "sli.IssueNbr"),
                        "inner join")
                    .Select("i.IssueNbr")
                    .AddIssueFilters(filter)
                )
            )
            .When(
                settings.FeatureVisibility.UseProjects,
                q => q.UnionAll(
                    new Query("Subscriptions AS s")
                    .Join("GroupMembershipsCte AS gmcte", "gmcte.MemberId", "s.UserIid", type: "inner join")
                    .Join(
                        "Issues AS i",
                        j => j.WhereRaw("s.TypeIid = 14").On("i.ProjectID", "s.ValueIid"),
                        "inner join")
                    .Select("i.IssueNbr")
                    .AddIssueFilters(filter)
                )
            ));
    }

    /// <summary>
    /// Status All adds no status condition. Open writes IsOpen = 1, and any other status writes
    /// IsOpen = 0. The value comes only from that comparison, so the literal inlined into the raw
    /// SQL is always 1 or 0. The raw text assumes the Issues table is aliased i in the query being
    /// filtered.
    /// </summary>
    private static Query AddIssueFilters(this Query query, IssueVisibilityFilter filter)
    {
        return query.When(
            filter.Status != Status.All,
            q => q.WhereRaw($"[i].[IsOpen] = {(filter.Status == Status.Open ? 1 : 0)}")
        )
        .AddInlineIntFilter(filter.IssueNumber, "i.IssueNbr");
    }

    /// <summary>
    /// Collects the table strings of FROM clauses and, recursively, of the clauses inside each
    /// join, so tables nested in join builders are listed too. Clause kinds other than FromClause
    /// and BaseJoin are skipped. FROM tables come before join tables in the result.
    /// </summary>
    private static IEnumerable<string> GetTables(this IReadOnlyCollection<AbstractClause> clauses)
    {
        List<string> tables = [];
        tables.AddRange(clauses.OfType<FromClause>().Select(fc => fc.Table));
        // Each join holds its own clause list, so recursion reaches tables joined inside join
        // builders.
        tables.AddRange(clauses.OfType<BaseJoin>().SelectMany(bj => (bj.Join as BaseQuery<Join>).Clauses.GetTables()));
        return tables;
    }

    private static (string tableName, string tableAlias) GetTableNamesAndAliases(this string table)
    {
        // Splits on "as" surrounded by one or more whitespace characters, ignoring case, so
        // "Issues AS i" and "Issues as i" both split.
        Regex regex = new(@"\s{1,}as\s{1,}", RegexOptions.IgnoreCase);
        // Empty pieces are dropped, so an empty or all-whitespace table string leaves the array
        // empty and indexing element 0 then throws.
        var tableAndAlias = regex.Split(table).Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim()).ToArray();

        // Without an alias the table name doubles as its identifier: "Issues" gives ("Issues",
        // "Issues"), while "Issues AS i" gives ("Issues", "i").
        string tableName = tableAndAlias[0];
        string tableAlias = tableName;

        if (tableAndAlias.Length > 1)
        {
            tableAlias = tableAndAlias[1];
        }


        return (tableName, tableAlias);
    }

    /// <summary>
    /// CTE clauses are excluded, so an Issues table inside a With definition is ignored and only
    /// the main query's FROM and joins are searched. Example: From("Issues AS i") joined to
    /// "Projects AS p" returns "i".
    /// </summary>
    public static string GetIssuesTableIdentifier(this Query query)
        => GetIssuesTableIdentifier(query.Clauses.Where(c => c.Component != "cte").ToList().GetTables().Select(c => c.GetTableNamesAndAliases()));

    /// <summary>
    /// The name must equal "Issues" ignoring case; a schema-qualified name would not match. With no
    /// match, FirstOrDefault returns a default tuple whose alias is null, which ?? turns into an
    /// empty string.
    /// </summary>
    private static string GetIssuesTableIdentifier(this IEnumerable<(string tableName, string tableAlias)> tables)
        => tables.FirstOrDefault(t => t.tableName.Equals("Issues", StringComparison.InvariantCultureIgnoreCase)).tableAlias ?? string.Empty;

    /// <summary>
    /// Gives join builders the same conditional chaining that SqlKata offers on Query. If the
    /// matching callback is null, the join is returned unchanged. Otherwise the callback's result
    /// is returned, which may be a different Join instance.
    /// </summary>
    public static Join When(this Join join, bool condition, Func<Join, Join> whenTrue, Func<Join, Join> whenFalse = null)
    {
        if (condition && whenTrue != null)
            return whenTrue(join);
        if (!condition && whenFalse != null)
            return whenFalse(join);
        return join;
    }
}
