using System.Data.Common;
using Obverel.Domain.DataAccess.Repository;
using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.Domain.DataAccess.Models.Issues;

/// <summary>
/// Defines data used to query issue user-defined fields.
/// </summary>
internal class IssueQueryUdfData
{
    #region properties
    /// <summary>
    /// Gets or sets the unique integer identifier for the record.
    /// </summary>
    public Int32 Id { get; set; }

    /// <summary>
    /// Gets or sets the user-defined field identifier.
    /// </summary>
    public Int32 UdfId { get; set; }

    /// <summary>
    /// Gets or sets the issue number.
    /// </summary>
    public Int32 IssueNbr { get; set; }
    
    /// <summary>
    /// Gets or sets a value indicating whether the user-defined field is private to the user.
    /// </summary>
    public Boolean IsPrivate { get; set; }

    /// <summary>
    /// Gets or sets the <see cref="UdfType"/>key identifier.
    /// </summary>
    public Int32 Type { get; set; }

    /// <summary>
    /// Gets or sets the display name.
    /// </summary>
    public String? DisplayName { get; set; }

    /// <summary>
    /// Gets or sets the string value.
    /// </summary>
    public String? ValueString { get; set; }

    /// <summary>
    /// Gets or sets the date value.
    /// </summary>
    public DateTime? ValueDate { get; set; }
    
    /// <summary>
    /// Gets or sets the number value.
    /// </summary>
    public Int32? ValueNumber { get; set; }
    
    /// <summary>
    /// Gets or sets the decimal value.
    /// </summary>
    public Double? ValueDecimal { get; set; }
    
    /// <summary>
    /// Gets or sets a yes/no value.
    /// </summary>
    public Boolean? ValueYesNo { get; set; }

    /// <summary>
    /// Gets or sets the user defined field list name.
    /// </summary>
    public String? UDFListName { get; set; }
    /// <summary>
    /// Gets or sets the user-defined list identifier, paired with UDFListName. Like the Value
    /// properties it is nullable, so a row whose field is not a list can leave it unset. Type holds
    /// the UdfType key as a raw Int32 rather than the enum, so the reader of this record decides
    /// which value property applies.
    /// </summary>
    public Int32? UdListId { get; set; }
    #endregion
}
