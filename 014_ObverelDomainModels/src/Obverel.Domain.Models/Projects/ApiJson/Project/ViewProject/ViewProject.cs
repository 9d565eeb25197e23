using System;

namespace Obverel.Domain.Models.Projects;

/// <summary>
/// A <see cref="ViewProject"></see> is used to view a project.
/// </summary>
public class ViewProject : UpdateProject
{
    /// <summary>
    /// Last modified by username. The username representing the account who last modified this project.
    /// </summary>
    public string ModifiedBy { get; set; }

    /// <summary>
    /// Last modified date. The UTC date, in any compatible format, of when this project was last modified.
    /// </summary>
    public DateTime? ModifiedDate { get; set; }

    /// <summary>
    /// Created by username. The username representing the account who created this project.
    /// </summary>
    public string CreatedBy { get; set; }

    /// <summary>
    /// Created date. The UTC date, in any compatible format, of when this project was created.
    /// </summary>
    public DateTime CreatedDate { get; set; }

    /// <summary>
    /// The Created By User ID.
    /// </summary>
    public int? CreatedByUserIid { get; set; }

    /// <summary>
    /// The Modified By User ID.
    /// </summary>
    public int? ModifiedByUserIid { get; set; }

    /// <summary>
    /// MemberwiseClone is shallow: reference-type members stay shared with the original, and only
    /// Title differs on the copy.
    /// </summary>
    public ViewProject CloneWithNewTitle(string newTitle)
    {
        var copy = (ViewProject)MemberwiseClone();
        copy.Title = newTitle;
        return copy;
    }
}
