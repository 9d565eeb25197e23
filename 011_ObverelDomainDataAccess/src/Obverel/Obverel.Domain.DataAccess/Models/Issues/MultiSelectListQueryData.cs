using System.Data.Common;
using Obverel.Domain.DataAccess.Repository;
using Obverel.Domain.Models.Issue;

namespace Obverel.Domain.DataAccess.Models.Issues;

/// <summary>
/// Defines the data structure for multi-select list query data.
/// </summary>
internal class MultiSelectListQueryData
{
    /// <summary>
    /// Gets or sets the user defined field identifier.
    /// </summary>
    public Int32 UdfId { get; set; }
    
    /// <summary>
    /// Gets or sets the unique integer identifier of the referenced issue.
    /// </summary>
    public Int32 Id { get; set; }
    
    /// <summary>
    /// Gets or sets the display name of the referenced issue. 
    /// </summary>
    public String? DisplayName { get; set; }
}
