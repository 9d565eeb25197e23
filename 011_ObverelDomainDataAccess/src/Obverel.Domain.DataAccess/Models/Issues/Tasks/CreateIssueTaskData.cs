using System.Data.Common;
using Obverel.Domain.Models.Issue.Tasks;
using Obverel.Domain.DataAccess.Repository;
using Obverel.Domain.Models.Tasks;

namespace Obverel.Domain.DataAccess.Models.Issues.Tasks;

/// <summary>
/// Defines data necessary to create an <see cref="ViewIssueTask"/>.
/// </summary> 
/// <remarks>
/// Used to separate security, dispatch, and filtering properties from persisted properties.
/// </remarks>
public class CreateIssueTaskData
{
    #region properties

    /// <summary>
    /// Gets or sets the issue number.
    /// </summary>
    public Int32 IssueNumber { get; set; }
    
    /// <summary>
    /// Gets or sets the unique integer identifier for the user responsible, or assigned, for the task.
    /// </summary>
    /// <remarks>
    /// This property is <c>null</c> if not assigned to a user.
    /// </remarks>
    public Int32? AssignedToUserIid { get; set; }
    /// <summary>
    /// Gets or sets the date the task was assigned.
    /// </summary>
    /// <remarks>
    /// This property is <c>null</c> if not assigned to a user.
    /// </remarks>
    public DateTime? AssignedDate { get; set; }
    /// <summary>
    /// Gets or sets the unique integer identifier for the user assigning the task.
    /// </summary>
    /// <remarks>
    /// This property is <c>null</c> if not assigned to a user.
    /// </remarks>
    public Int32? AssignedByUserIid { get; set; }

    /// <summary>
    /// Gets or sets the date the completion status was set.
    /// </summary>
    public DateTime? CompletedDate { get; set; }
    /// <summary>
    /// Gets or sets the unique integer identifier for the user who set the completion status.
    /// </summary>
    public Int32? CompletedByUserIid { get; set; }

    /// <summary>
    /// Gets or sets the task.
    /// </summary>
    /// <remarks>
    /// This property is nullable to ensure persistence for migrated data.
    /// </remarks>
    public String? Text { get; set; }

    /// <summary>
    /// Gets or sets the content of the perform note.
    /// </summary>
    public String? Note { get; set; }

    /// <summary>
    /// Gets or sets the task due date.
    /// </summary>
    public DateTime? DueDate { get; set; }
    
    /// <summary>
    /// Gets or sets the display order.
    /// </summary>
    public Int32 DisplayOrder { get; set; }
    
    /// <summary>
    /// Gets or sets the dependency order.
    /// </summary>
    public Double DependencyOrder { get; set; }

    /// <summary>
    /// Gets or sets the unique integer identifier for the time note.
    /// </summary>
    /// <remarks>
    /// This is a carryover from the legacy architecture wherein the time note was sometimes appended
    /// after task creation; it remains nullable and is typically <c>null</c>.
    /// </remarks>
    public Int32? TimeNoteIid { get; set; }
    #endregion

    #region task metadata

    /// <summary>
    /// Gets or sets the task type.
    /// </summary>
    public TaskType TaskType { get; set; }

    /// <summary>
    /// Gets or sets the task response.
    /// </summary>
    /// <remarks>
    /// Exclusively related to TASK#3 which has three potential responses.
    /// </remarks>
    public TaskResponse Response { get; set; }
    #endregion

    #region statuses

    /// <summary>
    /// Gets or sets a value indicating whether to execute task group on yes.
    /// </summary>
    public Boolean CancelOnYes { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether to execute task group on no.
    /// </summary>
    public Boolean CancelOnNo { get; set; }
    
    /// <summary>
    /// Gets or sets a value indicating whether or not to execute task group on n/a.
    /// </summary>
    public Boolean CancelOnNA { get; set; }

    /// <summary>
    /// Gets or sets the task group on yes.
    /// </summary>
    public Int32? TaskGroupOnYesIid { get; set; }

    /// <summary>
    /// Gets or sets the task group on no.
    /// </summary>
    public Int32? TaskGroupOnNoIid { get; set; }

    /// <summary>
    /// Gets or sets the task group on n/a.
    /// </summary>
    public Int32? TaskGroupOnNAIid { get; set; }
    
    /// <summary>
    /// Gets or sets a value indicating whether to close on yes.
    /// </summary>
    public Boolean CloseOnYes { get; set; }
    
    /// <summary>
    /// Gets or sets a value indicating whether to close on no.
    /// </summary>
    public Boolean CloseOnNo { get; set; }
    
    /// <summary>
    /// Gets or sets a value indicating whether to close on n/a.
    /// </summary>
    public Boolean CloseOnNA { get; set; }

    /// <summary>
    /// Gets or sets the sub status on yes.
    /// </summary>
    public Int32? SubStatusOnYesIid { get; set; }

    /// <summary>
    /// Gets or sets the sub status on no.
    /// </summary>
    public Int32? SubStatusOnNoIid { get; set; }

    /// <summary>
    /// Gets or sets the sub status on  n/a.
    /// </summary>
    public Int32? SubStatusOnNAIid { get; set; }
    #endregion
}
