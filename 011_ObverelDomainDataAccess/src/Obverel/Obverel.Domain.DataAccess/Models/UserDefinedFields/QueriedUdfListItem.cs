using System.Data.Common;
using Obverel.Domain.DataAccess.Repository;
using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.Domain.DataAccess.Models.Issues;

/// <summary>
/// Defines a queried user-defined field list item.
/// </summary>
public class QueriedUdfListItem
{
    #region properties
    /// <summary>
    /// Gets or sets the unique integer identifier.
    /// </summary>
    public Int32 Id { get; set; }

    /// <summary>
    /// Gets or sets the parent user-defined field identifier.
    /// </summary>
    public Int32 ParentUserDefinedFieldIid { get; set; }

    /// <summary>
    /// Gets or sets the parent user-defined field name.
    /// </summary>
    public String? ParentUserDefinedFieldName { get; set; }
    
    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    public String? Name { get; set; }
    
    /// <summary>
    /// Gets or sets the display order.
    /// </summary>
    public Double DisplayOrder { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is active.
    /// </summary>
    public Boolean IsActive { get; set; }

    /// <summary>
    /// Gets or sets the reference number.
    /// </summary>
    public Int32? ReferenceNumber { get; set; }

    /// <summary>
    /// Gets or sets the scheduled task group unique integer identifier.
    /// </summary>
    public Int32? TaskGroupIid { get; set; }

    /// <summary>
    /// Gets or sets the scheduled task group name.
    /// </summary>
    public String? TaskGroupName { get; set; }
    
    /// <summary>
    /// Gets or sets the identifier for user who created the record.
    /// </summary>
    public String? CreatedByUserId { get; set; }
    /// <summary>
    /// Gets or sets the unique integer identifier for the user who created the record.
    /// <remarks>
    /// This property is null when migrating data and for versions less than 15.1.
    /// </remarks>
    /// </summary>
    public Int32? CreatedByUserIid { get; set; }
    /// <summary>
    /// Gets or sets the name of the user who created the record.
    /// </summary>
    public String? CreatedByUserName { get; set; }
    /// <summary>
    /// Gets or sets the created date.
    /// </summary>
    public DateTime? CreatedDate { get; set; }

    /// <summary>
    /// Gets or sets the identifier for user who modified the record.
    /// </summary>
    public String? ModifiedByUserId { get; set; }
    /// <summary>
    /// Gets or sets the unique integer identifier for the user who modified the record.
    /// </summary>
    public Int32? ModifiedByUserIid { get; set; }
    /// <summary>
    /// Gets or sets the name of the user who modified the record.
    /// </summary>
    public String? ModifiedByUserName { get; set; }
    /// <summary>
    /// Gets or sets the modified date.
    /// </summary>
    public DateTime? ModifiedDate { get; set; }
    #endregion
}
