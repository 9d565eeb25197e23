using System.Data.Common;
using Obverel.Domain.DataAccess.Repository;

namespace Obverel.Domain.DataAccess.Models.Issues;

/// <summary>
/// Defines the data structure for associated issue query data.
/// </summary>
internal class AssociatedIssuesQueryData
{
    /// <summary>
    /// Gets or sets the issue number.
    /// </summary>
    public Int32 IssueNumber { get; set; }
    
    /// <summary>
    /// Gets or sets the user defined field identifier.
    /// </summary>
    public Int32 UdfId { get; set; }
    
    /// <summary>
    /// Gets or sets the subject of the defined subject.
    /// </summary>
    public String? Subject { get; set; }
}
