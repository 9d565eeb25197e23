using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Obverel.ApiV2.Site.Models.DTO.Issues.Udfs;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Issues;

/// <summary>
/// This schema defines the properties that represent the model to create a new issue.
/// </summary>
[SwaggerSchema("__Create_Model", Required = [nameof(Description), nameof(Subject), nameof(IssueTypeIid)])]
public class CreateIssueDTO
{
    /// <summary>
    /// The date the issue was submitted.
    /// </summary>
    [SwaggerSchema(ReadOnly = false, Nullable = true)]
    public DateTimeOffset? SubmittedDate { get; set; }
    
    /// <summary>
    /// The date the issue is targeted to be completed.
    /// </summary>
    [SwaggerSchema(ReadOnly = false, Nullable = true)]
    public DateOnly? TargetDate { get; set; }

    /// <summary>
    /// The date by which the issue is required to be resolved.
    /// </summary>
    [SwaggerSchema(ReadOnly = false, Nullable = true)]
    public DateOnly? RequiredByDate { get; set; }

    /// <summary>
    /// The description of the issue.
    /// </summary>
    [SwaggerSchema(ReadOnly = false, Nullable = false)]
    [MaxLength(7000)]
    public required string Description { get; set; }

    /// <summary>
    /// The subject of the issue.
    /// </summary>
    [SwaggerSchema(ReadOnly = false, Nullable = false)]
    [MaxLength(255)]
    public required string Subject { get; set; }

    /// <summary>
    /// A note or comment related to the issue.
    /// </summary>
    [SwaggerSchema(ReadOnly = false, Nullable = true)]
    [MaxLength(7000)]
    public string? Note { get; set; }

    /// <summary>
    /// Custom field for custom record information 1.
    /// </summary>
    [SwaggerSchema(ReadOnly = false, Nullable = true)]
    [MaxLength(255)]
    public string? CustomRecordField1 { get; set; }

    /// <summary>
    /// Custom field for custom record information 2.
    /// </summary>
    [SwaggerSchema(ReadOnly = false, Nullable = true)]
    [MaxLength(255)]
    public string? CustomRecordField2 { get; set; }

    /// <summary>
    /// Custom field for custom record information 3.
    /// </summary>
    [SwaggerSchema(ReadOnly = false, Nullable = true)]
    [MaxLength(255)]
    public string? CustomRecordField3 { get; set; }

    /// <summary>
    /// Custom field for custom record information 4.
    /// </summary>
    [SwaggerSchema(ReadOnly = false, Nullable = true)]
    [MaxLength(255)]
    public string? CustomRecordField4 { get; set; }

    /// <summary>
    /// Custom field for custom record information 5.
    /// </summary>
    [SwaggerSchema(ReadOnly = false, Nullable = true)]
    [MaxLength(255)]
    public string? CustomRecordField5 { get; set; }

    /// <summary>
    /// Flag to indicate whether to suppress email notifications.
    /// </summary>
    /// <remarks> Defaults to 'False'. </remarks>
    [SwaggerSchema("Defaults to 'False'.", Nullable = true)]
    public bool ShouldSuppressEmailNotifications { get; set; }

    /// <summary>
    /// IID of the person who submitted the issue.
    /// </summary>
    [SwaggerSchema(ReadOnly = false, Nullable = true)]
    public int? SubmittedByIid { get; set; }

    /// <summary>
    /// IID of the person who should handle the next action for the issue.
    /// </summary>
    [SwaggerSchema(ReadOnly = false, Nullable = true)]
    public int? NextActionedToIid { get; set; }
    
    /// <summary>
    /// IID of the location where the issue occurred.
    /// </summary>
    [SwaggerSchema(ReadOnly = false, Nullable = true)]
    public int? LocationIid { get; set; }
    
    /// <summary>
    /// IID of the person the issue is assigned to.
    /// </summary>
    [SwaggerSchema(ReadOnly = false, Nullable = true)]
    public int? AssignedToIid { get; set; }

    /// <summary>
    /// IID of the class.
    /// </summary>
    [SwaggerSchema(ReadOnly = false, Nullable = true)]
    public int? ClassIid { get; set; }
    
    /// <summary>
    /// IID of the config item bridge.
    /// </summary>
    [SwaggerSchema(ReadOnly = false, Nullable = true)]
    public int? ConfigItemIid { get; set; }

    /// <summary>
    /// IID of the substatus.
    /// </summary>
    [SwaggerSchema(ReadOnly = false, Nullable = true)]
    public int? SubStatusIid { get; set; }

    /// <summary>
    /// IID of the issue type.
    /// </summary>
    [SwaggerSchema(ReadOnly = false, Nullable = false)]
    public required int IssueTypeIid { get; set; }

    /// <summary>
    /// IID of the subtype 1.
    /// </summary>
    [SwaggerSchema(ReadOnly = false, Nullable = true)]
    public int? SubType1Iid { get; set; }

    /// <summary>
    /// IID of the subtype 2.
    /// </summary>
    [SwaggerSchema(ReadOnly = false, Nullable = true)]
    public int? SubType2Iid { get; set; }

    /// <summary>
    /// IID of the subtype 3.
    /// </summary>
    [SwaggerSchema(ReadOnly = false, Nullable = true)]
    public int? SubType3Iid { get; set; }
    
    /// <summary>
    /// IID of the subtype 4.
    /// </summary>
    [SwaggerSchema(ReadOnly = false, Nullable = true)]
    public int? SubType4Iid { get; set; }

    /// <summary>
    /// IID of the organization.
    /// </summary>
    [SwaggerSchema(ReadOnly = false, Nullable = true)]
    public int? OrganizationIid { get; set; }

    /// <summary>
    /// IID of the cause.
    /// </summary>
    [SwaggerSchema(ReadOnly = false, Nullable = true)]
    public int? CauseIid { get; set; }

    /// <summary>
    /// IID of the project.
    /// </summary>
    [SwaggerSchema(ReadOnly = false, Nullable = true)]
    public int? ProjectIid { get; set; }
    
    /// <summary>
    /// IID of the priority.
    /// </summary>
    [SwaggerSchema(ReadOnly = false, Nullable = true)]
    public int? PriorityIid { get; set; }

    /// <summary>
    /// IID of the responsible department.
    /// </summary>
    [SwaggerSchema(ReadOnly = false, Nullable = true)]
    public int? ResponsibleDepartmentIid { get; set; }
    
    /// <summary>
    /// IID of the severity.
    /// </summary>
    [SwaggerSchema(ReadOnly = false, Nullable = true)]
    public int? SeverityIid { get; set; }

    /// <summary>
    /// IID of the solution.
    /// </summary>
    [SwaggerSchema(ReadOnly = false, Nullable = true)]
    public int? SolutionIid { get; set; }
    
    /// <summary>
    /// Collection of the id assigned to each of the user defined fields that will be associated to the issue. All additional optional
    /// fields being created should be provided in this collection.
    /// </summary>
    [SwaggerSchema(ReadOnly = false, Nullable = true)]
    public CreateUdfIssueDataDTO? Udfs { get; set; }
    
    /// <summary>
    /// Related labor time information.
    /// </summary>
    [SwaggerSchema(ReadOnly = false, Nullable = true)]
    public LaborTimeDTO? LaborTime { get; set; }
    
    /// <summary>
    /// IIDs of the assets that are attached to the issue.
    /// </summary>
    [SwaggerSchema(ReadOnly = false, Nullable = true)]
    public IEnumerable<int> AssetIids { get; set; } = new List<int>();
}
