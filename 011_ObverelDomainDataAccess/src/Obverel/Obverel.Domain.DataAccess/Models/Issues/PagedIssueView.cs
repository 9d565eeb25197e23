using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.User;
using System.Data.Common;
using Obverel.Domain.DataAccess.Repository;

namespace Obverel.Domain.DataAccess.Models.Issues;

/// <summary>
/// Represents a paginated view of an issue, containing paging information and detailed issue metadata such as users,
/// causes, and class attributes.
/// </summary>
internal class PagedIssueView : ViewIssueBase, IPagedSql
{
    #region properties

    /// <summary>
    /// Gets or sets the total number of items available for pagination purposes.
    /// </summary>
    public int TotalItems { get; set; }

    #region user names

    /// <summary>
    /// Gets or sets the name of the user assigned to the entity.
    /// </summary>
    public String? AssignedToUserName { get; set; }

    /// <summary>
    /// Gets or sets the unique identifier of the user assigned to the entity.
    /// </summary>
    public String? AssignedToUserId { get; set; }

    /// <summary>
    /// Gets or sets the unique integer identifier of the user assigned to the entity, if available.
    /// </summary>
    public Int32? AssignedToUserIid { get; set; }

    /// <summary>
    /// Gets or sets the name of the user who entered the record.
    /// </summary>
    public String? EnteredByUserName { get; set; }

    /// <summary>
    /// Gets or sets the unique identifier of the user who entered the record.
    /// </summary>
    public String? EnteredByUserId { get; set; }

    /// <summary>
    /// Gets or sets the unique integer identifier of the user who entered the item, if available.
    /// </summary>
    public Int32? EnteredByUserIid { get; set; }

    /// <summary>
    /// Gets or sets the name of the user who submitted the record.
    /// </summary>
    public String? SubmittedByUserName { get; set; }

    /// <summary>
    /// Gets or sets the unique identifier of the user who submitted the record.
    /// </summary>
    public String? SubmittedByUserId { get; set; }

    /// <summary>
    /// Gets or sets the unique integer identifier of the user who submitted the entity, if available.
    /// </summary>
    public Int32? SubmittedByUserIid { get; set; }

    /// <summary>
    /// Gets or sets the name of the user responsible for the next action.
    /// </summary>
    public String? NextActionUserName { get; set; }

    /// <summary>
    /// Gets or sets the unique identifier of the user assigned to perform the next action.
    /// </summary>
    public String? NextActionUserId { get; set; }

    /// <summary>
    /// Gets or sets the integer identifier of the user responsible for performing the next action, if available.
    /// </summary>
    public Int32? NextActionUserIid { get; set; }

    /// <summary>
    /// Gets or sets the name of the user who closed the record.
    /// </summary>
    public String? ClosedByUserName { get; set; }

    /// <summary>
    /// Gets or sets the unique identifier of the user who closed the record.
    /// </summary>
    public String? ClosedByUserId { get; set; }

    /// <summary>
    /// Gets or sets the integer identifier of the user who closed the record.
    /// </summary>
    public Int32? ClosedByUserIid { get; set; }

    /// <summary>
    /// Gets or sets the name of the user who reopened the record.
    /// </summary>
    public String? ReopenedByUserName { get; set; }

    /// <summary>
    /// Gets or sets the unique identifier of the user who reopened the item.
    /// </summary>
    public String? ReopenedByUserId { get; set; }

    /// <summary>
    /// Gets or sets the unique integer identifier of the user who reopened the record, if applicable.
    /// </summary>
    public Int32? ReopenedByUserIid { get; set; }

    /// <summary>
    /// Gets or sets the name of the user who performed the most recent activity.
    /// </summary>
    public String? LastActivityByUserName { get; set; }

    /// <summary>
    /// Gets or sets the unique identifier of the user associated with the most recent activity.
    /// </summary>
    public String? LastActivityByUserId { get; set; }

    /// <summary>
    /// Gets or sets the integer identifier of the user who performed the last recorded activity.
    /// </summary>
    public Int32? LastActivityByUserIid { get; set; }
    
    #endregion

    #region class(es)
    
    /// <summary>
    /// Gets or sets the name of the cause associated with the entity.
    /// </summary>
    public String? CauseName { get; set; }

    /// <summary>
    /// Gets or sets the unique identifier for the cause.
    /// </summary>
    public Int32? CauseId { get; set; }

    /// <summary>
    /// Gets or sets the unique integer identifier for the referenced cause.
    /// </summary>
    public Int32? CauseIid { get; set; }

    /// <summary>
    /// Gets or sets the name of the class.
    /// </summary>
    public String? ClassName { get; set; }

    /// <summary>
    /// Gets or sets the unique identifier for the class.
    /// </summary>
    public Int32? ClassId { get; set; }

    /// <summary>
    /// Gets or sets the unique integer identifier for the class.
    /// </summary>
    public Int32? ClassIid { get; set; }
    
    #endregion

    #region config items

    /// <summary>
    /// Gets or sets the name of the configuration item associated with this instance.
    /// </summary>
    public String? ConfigItemName { get; set; }

    /// <summary>
    /// Gets or sets the unique identifier for the configuration item.
    /// </summary>
    public Int32? ConfigItemId { get; set; }

    /// <summary>
    /// Gets or sets the unique integer identifier for the referenced configuration item.
    /// </summary>
    public Int32? ConfigItemIid { get; set; }
    
    #endregion

    #region issue type(s)
    
    /// <summary>
    /// Gets or sets the name of the issue type associated with the entity.
    /// </summary>
    public String? IssueTypeName { get; set; }

    /// <summary>
    /// Gets or sets the unique identifier for the issue type.
    /// </summary>
    public Int32? IssueTypeId { get; set; }

    /// <summary>
    /// Gets or sets the unique integer identifier for the issue type.
    /// </summary>
    public Int32? IssueTypeIid { get; set; }
    
    #endregion

    #region issue form(s)
    
    /// <summary>
    /// Gets or sets the name of the associated issue form.
    /// </summary>
    public String? IssueFormName { get; set; }

    /// <summary>
    /// Gets or sets the unique identifier for the issue form.
    /// </summary>
    public Int32? IssueFormId { get; set; }

    /// <summary>
    /// Gets or sets the unique integer identifier for the referenced issue form.
    /// </summary>
    public Int32? IssueFormIid { get; set; }
    
    #endregion

    #region location(s)
    
    /// <summary>
    /// Gets or sets the name of the location.
    /// </summary>
    public String? LocationName { get; set; }

    /// <summary>
    /// Gets or sets the unique identifier for the location.
    /// </summary>
    public String? LocationId { get; set; }

    /// <summary>
    /// Gets or sets the unique integer identifier for the location.
    /// </summary>
    public Int32? LocationIid { get; set; }
    #endregion

    #region organization(s)
    
    /// <summary>
    /// Gets or sets the name of the organization.
    /// </summary>
    public String? OrganizationName { get; set; }

    /// <summary>
    /// Gets or sets the unique identifier for the organization.
    /// </summary>
    public Int32? OrganizationId { get; set; }

    /// <summary>
    /// Gets or sets the unique integer identifier for the organization.
    /// </summary>
    public Int32? OrganizationIid { get; set; }
    #endregion

    #region priority
    
    /// <summary>
    /// Gets or sets the name of the priority.
    /// </summary>
    public String? PriorityName { get; set; }

    /// <summary>
    /// Gets or sets the unique identifier for the priority.
    /// </summary>
    public Int32? PriorityId { get; set; }

    /// <summary>
    /// Gets or sets the unique integer identifier for the referenced priority.
    /// </summary>
    public Int32? PriorityIid { get; set; }
    #endregion

    #region project(s)
    
    /// <summary>
    /// Gets or sets the name of the project to which the issue belongs.
    /// </summary>
    public String? ProjectName { get; set; }

    /// <summary>
    /// Gets or sets the unique identifier for the project.
    /// </summary>
    public Int32? ProjectId { get; set; }

    /// <summary>
    /// Gets or sets the unique integer identifier for the project.
    /// </summary>
    public Int32? ProjectIid { get; set; }
    
    #endregion

    #region issue template(s)
    
    /// <summary>
    /// Gets or sets the name of the issue template to which this item belongs.
    /// </summary>
    public String? IssueTemplateName { get; set; }

    /// <summary>
    /// Gets or sets the unique identifier for the associated issue template.
    /// </summary>
    public Int32? IssueTemplateId { get; set; }

    /// <summary>
    /// Gets or sets the unique integer identifier for the referenced issue template.
    /// </summary>
    public Int32? IssueTemplateIid { get; set; }
    #endregion

    #region responsible department(s)
    
    /// <summary>
    /// Gets or sets the name of the responsible department.
    /// </summary>
    public String? ResponsibleDepartmentName { get; set; }

    /// <summary>
    /// Gets or sets the unique identifier of the responsible department.
    /// </summary>
    public Int32? ResponsibleDepartmentId { get; set; }

    /// <summary>
    /// Gets or sets the unique integer identifier for the responsible department.
    /// </summary>
    public Int32? ResponsibleDepartmentIid { get; set; }
    #endregion

    #region severity(s)
    
    /// <summary>
    /// Gets or sets the name of the severity level.
    /// </summary>
    public String? SeverityName { get; set; }

    /// <summary>
    /// Gets or sets the unique identifier of the severity associated with this instance.
    /// </summary>
    public Int32? SeverityId { get; set; }

    /// <summary>
    /// Gets or sets the unique integer identifier of the severity level.
    /// </summary>
    public Int32? SeverityIid { get; set; }
    #endregion

    #region service level(s)
    
    /// <summary>
    /// Gets or sets the name of the service level associated with the entity.
    /// </summary>
    public String? ServiceLevelName { get; set; }

    /// <summary>
    /// Gets or sets the unique identifier for the service level.
    /// </summary>
    public Int32? ServiceLevelId { get; set; }

    /// <summary>
    /// Gets or sets the unique integer identifier associated with the referenced service level.
    /// </summary>
    public Int32? ServiceLevelIid { get; set; }
    #endregion

    #region sub status(es)
    
    /// <summary>
    /// Gets or sets the name of the substatus associated with this instance.
    /// </summary>
    public String? SubStatusName { get; set; }

    /// <summary>
    /// Gets or sets the unique identifier for the substatus.
    /// </summary>
    public Int32? SubStatusId { get; set; }

    /// <summary>
    /// Gets or sets the unique integer identifier associated with this sub-status.
    /// </summary>
    public Int32? SubStatusIid { get; set; }
    #endregion

    #region sub type-1(s)
    
    /// <summary>
    /// Gets or sets the name of the first sub-type. 
    /// </summary>
    public String? SubType1Name { get; set; }

    /// <summary>
    /// Gets or sets the unique identifier for the first sub-type.
    /// </summary>
    public Int32? SubType1Id { get; set; }

    /// <summary>
    /// Gets or sets the unique integer identifier for the first subtype.
    /// </summary>
    public Int32? SubType1Iid { get; set; }
    #endregion

    #region sub type-2(s)
    
    /// <summary>
    /// Gets or sets the name of the secondary subtype. 
    /// </summary>
    public String? SubType2Name { get; set; }

    /// <summary>
    /// Gets or sets the unique identifier for the second sub-type.
    /// </summary>
    public Int32? SubType2Id { get; set; }

    /// <summary>
    /// Gets or sets the unique internal identifier for the second subtype.
    /// </summary>
    public Int32? SubType2Iid { get; set; }
    #endregion

    #region sub type-3(s)
    
    /// <summary>
    /// Gets or sets the name of the third sub-type. 
    /// </summary>
    public String? SubType3Name { get; set; }

    /// <summary>
    /// Gets or sets the unique identifier for the third sub type.
    /// </summary>
    public Int32? SubType3Id { get; set; }

    /// <summary>
    /// Gets or sets the unique internal identifier for the third subtype.
    /// </summary>
    public Int32? SubType3Iid { get; set; }
    #endregion

    #region sub type-4(s)
    
    /// <summary>
    /// Gets or sets the name of the fourth standard subtype.
    /// </summary>
    public String? SubType4Name { get; set; }

    /// <summary>
    /// Gets or sets the unique identifier for the fourth subtype.
    /// </summary>
    public Int32? SubType4Id { get; set; }

    /// <summary>
    /// Gets or sets the SubType4Iid value.
    /// </summary>
    public Int32? SubType4Iid { get; set; }
    #endregion

    #region parent issue(s)
    
    /// <summary>
    /// Gets or sets the name of the parent issue associated with this issue.
    /// </summary>
    public String? ParentIssueName { get; set; }

    /// <summary>
    /// Gets or sets the unique identifier of the issue that is set as parent/special issue.
    /// </summary>
    public Int32? ParentIssueId { get; set; }

    /// <summary>
    /// Gets or sets the unique integer identifier associated with the referenced parent issue.
    /// </summary>
    public Int32? ParentIssueIid { get; set; }
    #endregion

    #endregion
}
