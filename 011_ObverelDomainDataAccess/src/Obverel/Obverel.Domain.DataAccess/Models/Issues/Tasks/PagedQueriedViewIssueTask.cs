using Obverel.Domain.Models.Issue.Tasks;
using Obverel.Domain.DataAccess.Repository;
using System.Data.Common;
using Obverel.Domain.DataAccess.Infrastructure;

namespace Obverel.Domain.DataAccess.Models.Issues.Tasks;

/// <summary>
/// Defines a queried paged <see cref="ViewIssueTask"/>.
/// </summary>
public class PagedQueriedViewIssueTask : ViewIssueTaskBase, IPagedSql
{
    #region properties
    /// <summary>
    /// Gets or sets the task type.
    /// </summary>
    public String? TaskType { get; set; }

    /// <summary>
    /// Gets or sets the task response.
    /// </summary>
    /// <remarks>
    /// Exclusively related to TASK#3 which has three potential responses.
    /// </remarks>
    public String? Response { get; set; }


    /// <summary>
    /// Gets or sets the total items count.
    /// </summary>
    public Int32 TotalItems { get; set; }
    
    #region users

    /// <summary>
    /// Gets or sets the identifier for user who assigned the record.
    /// <remarks>
    /// This property is <c>null</c> if not assigned to a user.
    /// </remarks>
    /// </summary>
    public String? AssignedByUserId { get; set; }
    /// <summary>
    /// Gets or sets the unique integer identifier for the user assigning the task.
    /// </summary>
    public Int32? AssignedByUserIid { get; set; }
    /// <summary>
    /// Gets or sets the name of the user assigning the task.
    /// </summary>
    public String? AssignedByUserName { get; set; }
    
    /// <summary>
    /// Gets or sets the identifier for user responsible, or assigned, for the task.
    /// <remarks>
    /// This property is <c>null</c> if not assigned to a user.
    /// </remarks>
    /// </summary>
    public String? AssignedToUserId { get; set; }
    /// <summary>
    /// Gets or sets the unique integer identifier for the user responsible, or assigned, for the task.
    /// </summary>
    public Int32? AssignedToUserIid { get; set; }
    /// <summary>
    /// Gets or sets the name of the user responsible, or assigned, for the task.
    /// </summary>
    public String? AssignedToUserName { get; set; }

    /// <summary>
    /// Gets or sets the identifier for user who set the <see cref="ViewIssueTask.Completion"/> status.
    /// <remarks>
    /// This property is <c>null</c> if the task wasn't completed.
    /// </remarks>
    /// </summary>
    public String? CompletedByUserId { get; set; }
    /// <summary>
    /// Gets or sets the unique integer identifier for the user who set the <see cref="ViewIssueTask.Completion"/> status.
    /// </summary>
    public Int32? CompletedByUserIid { get; set; }
    /// <summary>
    /// Gets or sets the name of the user who set the <see cref="ViewIssueTask.Completion"/> status.
    /// </summary>
    public String? CompletedByUserName { get; set; }
    #endregion

    #region task groups

    /// <summary>
    /// Gets or sets the task group on yes.
    /// </summary>
    public Int32? TaskGroupOnYesId { get; set; }
    /// <summary>
    /// Gets or sets the task group on yes.
    /// </summary>
    public Int32? TaskGroupOnYesIid { get; set; }
    /// <summary>
    /// Gets or sets the task group on yes.
    /// </summary>
    public String? TaskGroupOnYesName { get; set; }

    /// <summary>
    /// Gets or sets the task group on no.
    /// </summary>
    public Int32? TaskGroupOnNoId { get; set; }
    /// <summary>
    /// Gets or sets the unique integer identifier for the task group on no.
    /// </summary>
    public Int32? TaskGroupOnNoIid { get; set; }
    /// <summary>
    /// Gets or sets the task group on no.
    /// </summary>
    public String? TaskGroupOnNoName { get; set; }

    /// <summary>
    /// Gets or sets the task group on n/a.
    /// </summary>
    public Int32? TaskGroupOnNAId { get; set; }
    /// <summary>
    /// Gets or sets the unique integer identifier for the task group on n/a.
    /// </summary>
    public Int32? TaskGroupOnNAIid { get; set; }
    /// <summary>
    /// Gets or sets the task group on n/a.
    /// </summary>
    public String? TaskGroupOnNAName { get; set; }
    #endregion

    #region sub statuses

    /// <summary>
    /// Gets or sets the sub status on yes.
    /// </summary>
    public Int32? SubStatusOnYesId { get; set; }
    /// <summary>
    /// Gets or sets the unique integer identifier for the sub status on yes.
    /// </summary>
    public Int32? SubStatusOnYesIid { get; set; }
    /// <summary>
    /// Gets or sets the sub status on yes.
    /// </summary>
    public String? SubStatusOnYesName { get; set; }

    /// <summary>
    /// Gets or sets the sub status on no.
    /// </summary>
    public Int32? SubStatusOnNoId { get; set; }
    /// <summary>
    /// Gets or sets the unique integer identifier for the sub status on no.
    /// </summary>
    public Int32? SubStatusOnNoIid { get; set; }
    /// <summary>
    /// Gets or sets the sub status on no.
    /// </summary>
    public String? SubStatusOnNoName { get; set; }

    /// <summary>
    /// Gets or sets the sub status on  n/a.
    /// </summary>
    public Int32? SubStatusOnNAId { get; set; }
    /// <summary>
    /// Gets or sets the unique integer identifier for the sub status on n/a.
    /// </summary>
    public Int32? SubStatusOnNAIid { get; set; }
    /// <summary>
    /// Gets or sets the sub status on  n/a.
    /// </summary>
    public String? SubStatusOnNAName { get; set; }
    #endregion
    #endregion
}
