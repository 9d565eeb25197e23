using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Infrastructure;
using Obverel.Domain.DataAccess.Models.Projects;
using Obverel.Domain.DataAccess.Repository.Projects.Interfaces;
using Obverel.Domain.Encoding;
using Microsoft.Extensions.Logging;
using Obverel.Domain.Models;
using System.Data;
using Obverel.Domain.Models.Projects;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.Projects;

/// <summary>
/// Provides data access methods for managing projects in the database.
/// </summary>
public class ProjectRepository(IDbConnection connection, ILogger<ProjectRepository> logger) : DapperRepository(connection, logger), IProjectRepository
{
    /// <summary>
    /// Row shape for paged reads. TotalItems carries the overall count for IPagedSql. The three
    /// manager columns arrive flat, and ProjectDecodeTransform folds them into a single Manager
    /// reference.
    /// </summary>
    private class PagedProject : ViewProject, IPagedSql
    {
        public int TotalItems { get; set; }
        public string? ManagerName {  get; set; }
        public string? ManagerId { get; set; }
        public int? ManagerIid { get; set; }
    }

    /// <summary>
    /// Maps each sort option to the column alias produced by the select. nameof yields only the
    /// member name, so nameof(ProjectVisibilityFilter.IsOpen) is simply "IsOpen". These names must
    /// stay equal to the aliases in GetBaseQuery and GetBaseQueryWithFilters, because sorting runs
    /// on the outer visibility query, where only the aliases are visible.
    /// </summary>
    private static readonly IDictionary<ProjectSortOptions, string> _iidMapping = new Dictionary<ProjectSortOptions, string>
    {
        { ProjectSortOptions.Id,                 nameof(ViewProject.Id)},
        { ProjectSortOptions.IsExclusiveToProjectMembers,           nameof(ProjectVisibilityFilter.IsExclusiveToProjectMembers)},
        { ProjectSortOptions.CategoryIid,           nameof(ViewProject.CategoryIid)},
        { ProjectSortOptions.LocationIid,           nameof(ViewProject.LocationIid)},
        { ProjectSortOptions.OrganizationIid,               nameof(ProjectVisibilityFilter.OrganizationIid)},
        { ProjectSortOptions.ManagerIid,           nameof(ProjectVisibilityFilter.ManagerIid) },
        { ProjectSortOptions.IsOpen,           nameof(ProjectVisibilityFilter.IsOpen)},  
        { ProjectSortOptions.SubstatusIid,           nameof(ViewProject.SubstatusIid) }
    };

    /// <summary>
    /// Searches for projects based on the specified filter and visibility criteria.
    /// </summary>
    /// <remarks>The method applies multiple filters to refine the search results based on the provided
    /// criteria. The returned paged results include detailed information about the projects, such as their title,
    /// description, manager, and other metadata.</remarks>
    /// <param name="filter">The project filter containing search criteria such as project ID, description, code, title, openness, dates, and
    /// other attributes.</param>
    /// <param name="visibilityFilter">The visibility filter specifying which projects the user is allowed to see</param>
    /// <returns>A <see cref="Paged{T}"/> containing a collection of <see cref="ViewProject"/> objects that match the search
    /// criteria. The collection includes project details and may be empty if no projects match the filter.</returns>
    public async Task<Paged<ViewProject>> Search(ProjectFilter filter, ProjectVisibilityFilter visibilityFilter)
    {
        // The visibility filter must wrap the search filters before paging. Paging then counts and
        // slices only the distinct rows the user may see.
        var query = GetBaseQueryWithFilters(filter)
                                    .AddAdvancedFilter(visibilityFilter, AddVisibilityFilter)
                                    .AddPaging(filter, _iidMapping);

        var compiledQuery = Compile(query);

        // Each row is materialised as PagedProject and then mapped through ProjectDecodeTransform
        // into a ViewProject.
        return await _connection.QueryPagedResourceAsync<PagedProject, ViewProject>(compiledQuery, ProjectDecodeTransform);
    }

    /// <summary>
    /// Asynchronously performs an advanced search for projects based on the specified filter and visibility criteria.
    /// </summary>
    /// <param name="filter">The advanced project filter containing search criteria such as project ID, title, description, code, openness</param>
    /// <param name="visibilityFilter">The visibility filter specifying which projects the user is allowed to see</param>
    /// <returns>A paged result containing a collection of projects that match the specified filter and visibility criteria.</returns>
    public async Task<Paged<ViewProject>> Search(AdvancedProjectRootFilter filter, ProjectVisibilityFilter visibilityFilter)
    {
        // The advanced filter is applied to the inner base query, where the raw p, l and m columns
        // are still in scope. The visibility filter then wraps that result.
        var filteredQuery= GetBaseQuery().AddAdvancedFilter(filter.Filter, AddFilters)
                                    .AddAdvancedFilter(visibilityFilter, AddVisibilityFilter);

        // Paging is added last, on the outer visibility query, so TotalItems and the page window
        // reflect the filtered, de-duplicated set.
        var query = filteredQuery.AddPaging(filter);


        var compiledQuery = Compile(query);

        return await _connection.QueryPagedResourceAsync<PagedProject, ViewProject>(compiledQuery, ProjectDecodeTransform);
    }

    /// <summary>
    /// Asynchronously determines whether a project with the specified ID exists.
    /// </summary>
    /// <param name="projectId">The unique identifier of the project to check for existence. Must be a positive integer.</param>
    /// <returns>True if the project exists; otherwise, false.</returns>
    public async Task<bool> ExistsAsync(int projectId)
    {
        // Counts rows instead of loading them, so only a scalar comes back.
        var query = new Query("Projects")
                        .AsCount()
                        .Where("ProjectID", projectId);

        var compiledCount = Compile(query);

        var count = await _connection.ExecuteScalarAsync<int>(compiledCount.Sql, compiledCount.NamedBindings);
        // Any matching row counts as existence. The count is not expected to be exactly one.
        return count > 0;
    }

    /// <summary>
    /// Determines whether all projects exist for the specified list of project IDs.
    /// </summary>
    /// <param name="projectIds">The list of project IDs</param>
    /// <returns>True if all projects in the list exist; otherwise, false.</returns>
    public async Task<bool> DoAllExist(List<int> projectIds)
    {
        // A null or empty list returns false without querying the database, not a vacuous true.
        if (projectIds is null || projectIds.Count == 0) return false;

        var query = new Query("Projects")
                        .AsCount()
                        .WhereIn("ProjectID", projectIds);

        var compiledCount = Compile(query);

        var count = await _connection.ExecuteScalarAsync<int>(compiledCount.Sql, compiledCount.NamedBindings);
        // WhereIn counts each matching row once, so duplicate ids in the list make the count
        // smaller than projectIds.Count. For example, [4, 4] where project 4 exists gives a count
        // of 1 against 2, so the result is false.
        return count == projectIds.Count;
    }
    /// <summary>
    /// Applies rollup to a project based on the provided issue ID and project rollup details.
    /// </summary>
    /// <param name="issueNumber">The unique identifier of the issue to rollup hours on.</param>
    /// <param name="details">The project rollup details (previous projct, current project, sets the increment or decrement mode).</param>
    public async Task ApplyProjectRollupHours(int issueNumber, ProjectRollup details)
    {
        // The anonymous object's property names become the procedure's parameter names
        // (issueNumber, NoteHours, NoteMinutes, NoteId, mode, currentProjectId). Renaming one of
        // them changes the parameter that is sent. Mode is passed as its lower-cased enum name, so
        // a member named Increment would be sent as "increment".
        await _connection.ExecuteAsync("sp_Projects_ApplyHours", new
        {
            issueNumber,
            details.NoteHours,
            details.NoteMinutes,
            details.NoteId,
            mode = details.Mode.ToString().ToLower(),
            currentProjectId = details.CurrentProjectId,
        });
    }

    /// <summary>
    /// Asynchronously retrieves a project by its unique identifier.
    /// </summary>
    /// <param name="id">The unique identifier of the project to retrieve. Must be greater than zero.</param>
    /// <returns>The project with the specified identifier, or null if no project with the given identifier exists.</returns>
    public async Task<ViewProject?> GetProjectById(int id)
    {
        // Ids of zero or below return null without a database round trip.
        if (id <= 0)
        {
            return null;
        }

        // Only Id and Title are selected, so every other ViewProject field stays at its default
        // value.
        var decodedProject =  await _connection.QueryFirstOrDefaultAsync<ViewProject>(
        """
                    SELECT ProjectId AS Id, ProjectTitle AS Title
                        FROM Projects
                        WHERE ProjectId = @id
                """,
            new { id });

        // The stored title is encoded. It is decoded into a copy, and a missing project stays
        // null.
        return decodedProject?.CloneWithNewTitle(
                LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(decodedProject.Title)
            );

    }

    /// <summary>
    /// Asynchronously retrieves a project category by its unique identifier.
    /// </summary>
    /// <param name="id">The unique identifier of the project category to retrieve. Must be a positive integer.</param>
    /// <returns>The project category associated with the specified identifier, or null if no category with the given identifier
    /// exists.</returns>
    public async Task<ProjectCategory?> GetCategoryById(int id)
    {
        // Ids of zero or below return null without querying.
        if (id <= 0)
        {
            return null;
        }

        return await _connection.QueryFirstOrDefaultAsync<ProjectCategory>(
        """
                    SELECT ProjectCategoryId AS Id, ProjectCategoryName AS Name
                        FROM ProjectsCategories
                        WHERE ProjectCategoryId = @id
                """,
            new { id });
    }

    /// <summary>
    /// Asynchronously retrieves the project substatus associated with the specified unique identifier.
    /// </summary>
    /// <param name="id">The unique identifier of the project substatus to retrieve. Must be a positive integer.</param>
    /// <returns>The project substatus that matches the specified identifier, or null if no such substatus exists.</returns>
    public async Task<ProjectSubstatus?> GetProjectSubstatusById(int id)
    {
        // Ids of zero or below return null without querying.
        if (id <= 0)
        {
            return null;
        }

        return await _connection.QueryFirstOrDefaultAsync<ProjectSubstatus>(
        """
                    SELECT ProjSubstatusId AS Id, ProjSubstatus AS Name
                        FROM ProjectsSubstatus
                        WHERE ProjSubstatusId = @id
                """,
            new { id });
    }

    /// <summary>
    /// Turns a raw paged row into a ViewProject. Title, Description and Code are stored encoded, so
    /// they are decoded here with the same encoder the filters use for encoding.
    /// </summary>
    private static ViewProject? ProjectDecodeTransform(PagedProject encodedProject)
    {
        // A row whose Id maps to 0 produces null instead of a project with only default values.
        if (encodedProject.Id == 0)
        {
            return null;
        }

        var decodedProject = new ViewProject();

        decodedProject.Id = encodedProject.Id;
        // Decode must use the same encoder the string filters encode with. Otherwise a filtered
        // value and the displayed value would no longer correspond.
        decodedProject.Description = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedProject.Description);
        decodedProject.Code = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedProject.Code);
        decodedProject.Title = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedProject.Title);
        // The manager name, id and number come from a left join, so all three are null for a
        // project without a manager.
        decodedProject.Manager = ReferencedEntityHelper.BuildReferencedUser(encodedProject.ManagerName, encodedProject.ManagerId, encodedProject.ManagerIid);
        decodedProject.OrganizationIid = encodedProject.OrganizationIid;
        decodedProject.LocationIid = encodedProject.LocationIid;
        decodedProject.IsOpen = encodedProject.IsOpen;
        decodedProject.CloseDate = encodedProject.CloseDate;
        decodedProject.OpenDate = encodedProject.OpenDate;
        decodedProject.TargetDate = encodedProject.TargetDate;
        decodedProject.IsExclusiveToProjectMembers = encodedProject.IsExclusiveToProjectMembers;
        decodedProject.CategoryIid = encodedProject.CategoryIid;
        decodedProject.RequiredByDate = encodedProject.RequiredByDate;
        decodedProject.EstimatedHours = encodedProject.EstimatedHours;
        decodedProject.ActualHours = encodedProject.ActualHours;
        decodedProject.EstimatedBudget = encodedProject.EstimatedBudget;
        decodedProject.ActualBudget = encodedProject.ActualBudget;
        decodedProject.PercentCompleted = encodedProject.PercentCompleted;
        decodedProject.SubstatusIid = encodedProject.SubstatusIid;
        decodedProject.CreatedBy = encodedProject.CreatedBy;
        decodedProject.CreatedDate = encodedProject.CreatedDate;
        decodedProject.ModifiedBy = encodedProject.ModifiedBy;
        decodedProject.ModifiedDate = encodedProject.ModifiedDate;
        decodedProject.ModifiedByUserIid = encodedProject.ModifiedByUserIid;
        decodedProject.CreatedByUserIid = encodedProject.CreatedByUserIid;

        return decodedProject;
    }

    /// <summary>
    /// Constructs and returns a base query with filters applied based on the provided project filter.
    /// </summary>
    /// <param name="filter">The project filter containing search criteria.</param>
    /// <returns>A SqlKata <see cref="Query"/> object configured with the base select, joins, and applied filters based on the
    /// provided project filter.</returns>
    private Query GetBaseQueryWithFilters(ProjectFilter filter)
        => new Query("Projects As p")
            .Select("p.{ProjectID AS Id, Project AS Description, ProjectCode AS Code, ProjectTitle AS Title, OrganizationID As OrganizationIid, LocationID AS LocationId, CloseDate, OpenDate, TargetDate, Exclusive AS IsExclusiveToProjectMembers, ProjectCategoryID As CategoryIid, RequiredByDate, EstimatedHours, EstimatedBudget, ActualBudget, PercentCompleted, ProjSubstatusID AS SubstatusIid, CreatedBy, CreatedDate, ModifiedBy, ModifiedDate}")
            .LeftJoin("Users as projectManager", "projectManager.UserNbr", "p.ProjectManagerIid")
            .Select("projectManager.DisplayName as managerName")
            .Select("projectManager.UserNbr as managerIid")
            .Select("projectManager.UserId as managerId")
            .SelectRaw("CASE When [p].[Status] = 'Open' THEN 1 ELSE 0 END AS IsOpen")
            .SelectRaw("(ISNULL(p.ActualHours, 0) * 24) AS ActualHours")
            .LeftJoin("Locations AS loc", "loc.LocationId", "p.LocationId")
            .Select("loc.Iid as LocationIid")
            .LeftJoin("Users AS MBU", "MBU.UserID", "p.ModifiedBy")
            .Select("MBU.UserNbr as ModifiedByUserIid")
            .LeftJoin("Users AS CBU", "CBU.UserID", "p.CreatedBy")
            .Select("CBU.UserNbr as CreatedByUserIid")
            .DefaultIntFilter(filter.Id, "p.ProjectID")
            .DefaultIntFilter(filter.Iid, "p.ProjectID")
            .DefaultStringFilter(filter.Description, "p.Project", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode)
            .DefaultStringFilter(filter.Code, "p.ProjectCode", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode)
            .DefaultStringFilter(filter.Title, "p.ProjectTitle", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode)
            .DefaultIntFilter(filter.OrganizationIid, "p.OrganizationID")
            .DefaultIntFilter(filter.LocationIid, "loc.Iid")
            .DefaultIntFilter(filter.ManagerIid, "p.ProjectManagerIid")
            .DefaultBooleanFilterOnStringColumn(filter.IsOpen, "p.Status", "Open")
            .DefaultDateFilter(filter.CloseDate, "p.CloseDate")
            .DefaultDateFilter(filter.OpenDate, "p.OpenDate")
            .DefaultDateFilter(filter.TargetDate, "p.TargetDate")
            .DefaultBooleanFilter(filter.IsExclusiveToProjectMembers, "p.Exclusive")
            .DefaultIntFilter(filter.CategoryIid, "p.ProjectCategoryID")
            .DefaultDateFilter(filter.RequiredByDate, "p.RequiredByDate")
            .DefaultFloatFilter(filter.EstimatedHours, "p.EstimatedHours")
            .DefaultFloatFilter(filter.ActualHours, "p.ActualHours")
            .DefaultFloatFilter(filter.EstimatedBudget, "p.EstimatedBudget")
            .DefaultFloatFilter(filter.ActualBudget, "p.ActualBudget")
            .DefaultFloatFilter(filter.PercentCompleted, "p.PercentCompleted")
            .DefaultIntFilter(filter.SubstatusIid, "p.ProjSubstatusID")
            .DefaultStringFilter(filter.CreatedBy, "p.CreatedBy")
            .DefaultDateFilter(filter.CreatedDate, "p.CreatedDate")
            .DefaultStringFilter(filter.ModifiedBy, "p.ModifiedBy")
            .DefaultDateFilter(filter.ModifiedDate, "p.ModifiedDate")
            .WithCreatedByFilter(filter.CreatedByUserIid)
            .WithModifiedByFilter(filter.ModifiedByUserIid);



    /// <summary>
    /// Constructs and returns a base query configured with standard project selections and joins, including manager,
    /// location, and user details.
    /// </summary>
    /// <returns>A SqlKata <see cref="Query"/> object initialized with the base select statement and joins for project data
    /// retrieval.</returns>
    private Query GetBaseQuery()
        => new Query("Projects as p")
            .Select("p.ProjectID AS Id",
                "p.Project AS Description",
                "p.ProjectCode AS Code",
                "p.ProjectTitle AS Title",
                "p.OrganizationID AS OrganizationIid",
                "l.IID AS LocationIid",
                "p.CloseDate AS CloseDate",
                "p.OpenDate AS OpenDate",
                "p.TargetDate AS TargetDate",
                "p.Exclusive AS IsExclusiveToProjectMembers",
                "p.ProjectCategoryID AS CategoryIid",
                "p.RequiredByDate AS RequiredByDate",
                "p.EstimatedHours AS EstimatedHours",
                "p.EstimatedBudget AS EstimatedBudget",
                "p.ActualBudget AS ActualBudget",
                "p.PercentCompleted AS PercentCompleted",
                "p.ProjSubstatusID AS SubstatusIid",
                "p.CreatedBy AS CreatedBy",
                "p.CreatedDate AS CreatedDate",
                "p.ModifiedBy AS ModifiedBy",
                "p.ModifiedDate AS ModifiedDate",

                "m.DisplayName as ManagerName",
                "m.UserNbr as ManagerIid",
                "m.UserID as ManagerId"
            )
            .SelectStatusAsBoolean("p.Status", "IsOpen")
            .SelectActualHours("p.ActualHours", "ActualHours")

            // Join the manager to the project
            .LeftJoin("Users as m", "m.UserNbr", "p.ProjectManagerIid")

            // Join the location to the project
            .LeftJoin("Locations as l", "l.LocationID", "p.LocationID")

            // Join the modified by user to the project
            .WithModifiedByUserNumber("p.ModifiedBy", "ModifiedByUserIid")

            // Join the created by user to the project
            .WithCreatedByUserNumber("p.CreatedBy", "CreatedByUserIid");



    /// <summary>
    /// Applies the advanced filter conditions to the base query. Each condition passes filter.IsOr,
    /// which decides whether it joins with OR or AND. The string filters encode the search text
    /// before comparing, because the stored columns hold encoded text. CreatedBy and ModifiedBy are
    /// compared as given.
    /// </summary>
    private Query AddFilters(Query query, AdvancedProjectFilter filter)
    {
        query.DefaultIntFilter(filter.Id, "p.ProjectID", filter.IsOr)
            .DefaultIntFilter(filter.Iid, "p.ProjectID", filter.IsOr)
            .DefaultStringFilter(filter.Description, "p.Project", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, filter.IsOr)
            .DefaultStringFilter(filter.Code, "p.ProjectCode", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, filter.IsOr)
            .DefaultStringFilter(filter.Title, "p.ProjectTitle", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, filter.IsOr)
            .DefaultIntFilter(filter.OrganizationIid, "p.OrganizationID", filter.IsOr)
            .DefaultIntFilter(filter.LocationIid, "l.IID", filter.IsOr)
            .DefaultIntFilter(filter.ManagerIid, "p.ProjectManagerIid", filter.IsOr)
            .DefaultBooleanFilterOnStringColumn(filter.IsOpen, "p.Status", "Open", filter.IsOr)
            .DefaultDateFilter(filter.CloseDate, "p.CloseDate", filter.IsOr)
            .DefaultDateFilter(filter.OpenDate, "p.OpenDate", filter.IsOr)
            .DefaultDateFilter(filter.TargetDate, "p.TargetDate", filter.IsOr)
            .DefaultBooleanFilter(filter.IsExclusiveToProjectMembers, "p.Exclusive", filter.IsOr)
            .DefaultIntFilter(filter.CategoryIid, "p.ProjectCategoryID", filter.IsOr)
            .DefaultDateFilter(filter.RequiredByDate, "p.RequiredByDate", filter.IsOr)
            .DefaultFloatFilter(filter.EstimatedHours, "p.EstimatedHours", filter.IsOr)
            .DefaultFloatFilter(filter.ActualHours, "p.ActualHours", filter.IsOr)
            .DefaultFloatFilter(filter.EstimatedBudget, "p.EstimatedBudget", filter.IsOr)
            .DefaultFloatFilter(filter.ActualBudget, "p.ActualBudget", filter.IsOr)
            .DefaultFloatFilter(filter.PercentCompleted, "p.PercentCompleted", filter.IsOr)
            .DefaultIntFilter(filter.SubstatusIid, "p.ProjSubstatusID", filter.IsOr)
            .DefaultStringFilter(filter.CreatedBy, "p.CreatedBy", filter.IsOr)
            .DefaultDateFilter(filter.CreatedDate, "p.CreatedDate", filter.IsOr)
            .DefaultStringFilter(filter.ModifiedBy, "p.ModifiedBy", filter.IsOr)
            .DefaultDateFilter(filter.ModifiedDate, "p.ModifiedDate", filter.IsOr)
            .WithCreatedByFilter(filter.CreatedByUserIid)
            .WithModifiedByFilter(filter.ModifiedByUserIid);
        return query;
    }

    /// <summary>
    /// Wraps the already filtered query in a common table expression named projectVisibility so the
    /// visibility conditions can refer to the select aliases (IsOpen, ManagerIid, OrganizationIid,
    /// IsExclusiveToProjectMembers). A WHERE clause cannot refer to aliases defined in the same
    /// SELECT, so the columns must come from the inner query under exactly these names.
    /// </summary>
    private Query AddVisibilityFilter(Query query, ProjectVisibilityFilter filter)
    {
        // DISTINCT is needed because the left join to ProjectsMembers yields one row per member. A
        // project with three members would otherwise appear three times, inflating both the page
        // and the total count. Without a member filter, projects with no members still appear
        // once, with null pm columns.
        return new Query("projectVisibility")
        .With("projectVisibility", query)
        .Select("*")
        .Distinct()
        .LeftJoin("ProjectsMembers as pm", "pm.ProjectID", "projectVisibility.Id")
        .DefaultBooleanFilter(filter.IsExclusiveToProjectMembers, "projectVisibility.IsExclusiveToProjectMembers", filter.IsOr)
        .DefaultIntFilter(filter.ProjectMemberIids, "pm.UserIid", filter.IsOr)
        .DefaultIntFilter(filter.OrganizationIid, "projectVisibility.OrganizationIid", filter.IsOr)
        .DefaultIntFilter(filter.ManagerIid, "projectVisibility.ManagerIid", filter.IsOr)
        .DefaultBooleanFilter(filter.IsOpen, "projectVisibility.IsOpen", filter.IsOr);
    }
}
