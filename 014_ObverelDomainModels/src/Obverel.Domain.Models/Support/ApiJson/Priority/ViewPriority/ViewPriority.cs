using System;

namespace Obverel.Domain.Models.Priorities;

/// <summary>
/// A <see cref="ViewPriority"></see> is used to view a priority.
/// </summary>
public class ViewPriority
{
    /// <summary>
    /// The ID used to identify this priority.
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// Read-only alias of Id with no setter. Unlike ViewProject, CreatedDate here is nullable.
    /// </summary>
    public int Iid => Id;

    /// <summary>
    /// Priority Name. The name for this priority.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Display Order. The preferred order when being listed in the application as determined by ascending value.
    /// </summary>
    public double? DisplayOrder { get; set; }

    /// <summary>
    /// Edit Popup Message. The editpopup message displayed in Role Client.
    /// </summary>
    public string Message { get; set; }

    /// <summary>
    /// Color. Defines the color for the record on drag and drop boards.
    /// </summary>
    public string Color { get; set; }

    /// <summary>
    /// Created By. Who created this record.
    /// </summary>
    public string CreatedBy { get; set; }

    /// <summary>
    /// Created By User ID. The user ID of who created this record.
    /// </summary>
    public int? CreatedByUserIid { get; set; }

    /// <summary>
    /// Created Date. Date this record was created.
    /// </summary>
    public DateTime? CreatedDate { get; set; }

    /// <summary>
    /// Modified By. Who modified this record.
    /// </summary>
    public string ModifiedBy { get; set; }

    /// <summary>
    /// Modified By User ID. The user ID of who modified this record.
    /// </summary>
    public int? ModifiedByUserIid { get; set; }

    /// <summary>
    /// Modified Date. The UTC date, in any compatible format, of when this record was last modified.
    /// </summary>
    public DateTime? ModifiedDate { get; set; }

}
