using System.Data.Common;
using Obverel.Domain.DataAccess.Repository;
using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.Domain.DataAccess.Models.Issues;

/// <summary>
/// Represents a queried user defined field.
/// </summary>
public class QueriedUserDefinedField
{
    /// <summary>
    /// Gets or sets the unique integer identifier for the user-defined field.
    /// </summary>
    public Int32 Id { get; set; }

    /// <summary>
    /// Gets or sets the key identifier.
    /// </summary>
    public UdfType KeyId { get; set; }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    public String? Name { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is private.
    /// </summary>
    public Boolean IsPrivate { get; set; }

    /// <summary>
    /// Gets or sets the display width of the text.
    /// </summary>
    public UdfFieldWidth TextDisplayWidth { get; set; }

    /// <summary>
    /// Gets or sets the reference number.
    /// </summary>
    public Int32? ReferenceNumber { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance should display on search form.
    /// </summary>
    public Boolean ShouldDisplayOnSearchForm { get; set; }

    /// <summary>
    /// Gets or sets the tool tip.
    /// </summary>
    public String? ToolTip { get; set; }
    
    /// <summary>
    /// Returns a value indicating whether this <see cref="QueriedUserDefinedField"/> has an item with
    /// task group association.
    /// </summary>
    /// <remarks>
    /// Returns <c>false</c> when migrating data or if item is not a List.
    /// </remarks>
    public Boolean HasItemWithTaskGroup { get; set; }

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
}
