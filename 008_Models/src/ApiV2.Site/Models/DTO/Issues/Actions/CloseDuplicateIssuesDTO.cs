using System.Collections.Generic;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Issues;

/// <summary>
/// This schema defines the properties that represent the model to close duplicate issues.
/// </summary>
[SwaggerSchema("This schema is used to close duplicate issues.", Required = [nameof(ParentIssueNumber), nameof(DuplicateIssueNumbers)])]
public class CloseDuplicateIssuesDTO 
{
    /// <summary>
    /// The issue number of the parent issue associated to the child issues
    /// </summary>
    [SwaggerSchema(ReadOnly = false, Nullable = false)]
    public int ParentIssueNumber { get; set; }

    /// <summary>
    /// The UDF ID assigned to the user defined field that stores the issue number of the parent issue.
    /// </summary>
    [SwaggerSchema(ReadOnly = false, Nullable = true)]
    public int ParentAssociatedIssueUdfId { get; set; }
    
    /// <summary>
    /// The issue numbers of the duplicate issues.
    /// </summary>
    [SwaggerSchema(ReadOnly = false, Nullable = false)]
    public IEnumerable<int> DuplicateIssueNumbers { get; set; } = new List<int>();
}
