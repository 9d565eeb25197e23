/*
 * Holds the per-field criteria a client can send to filter issues, one criteria object per
 * filterable field, typed by the kind of value it tests: int, boolean, string, date-time, enum,
 * referenced entity, user-defined fields and assets. The class passes itself as the type argument
 * of AdvancedFilterDTO, so the base works with this concrete filter type. No property has an
 * initializer, so a criterion the client does not send stays null.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using Swashbuckle.AspNetCore.Annotations;
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Obverel.ApiV2.Site.Models.DTO.Issues.ReferenceFilters;

namespace Obverel.ApiV2.Site.Models.DTO.Issues;

/// <summary>
/// The schema description is the __AdvancedFilter marker, in the same style as the __Readonly_Model
/// marker on the read models.
/// </summary>
[SwaggerSchema("__AdvancedFilter")]
public class IssueFilterDTO : AdvancedFilterDTO<IssueFilterDTO>
{
    public IssueFilterDTO() { }

    #region Int values

    /// <summary>
    /// Iid and IssueNumber are separate criteria, matching the separate Iid and IssueNumber names
    /// required on IssueDTO.
    /// </summary>
    public IntCriteriaDTO Iid { get; set; }
    public IntCriteriaDTO IssueNumber { get; set; }

    #endregion

    #region Boolean values

    public BooleanCriteriaDTO IsOpen { get; set; }
    
    #endregion
    
    #region String values

    public StringCriteriaDTO Subject { get; set; }
    public StringCriteriaDTO Description { get; set; }
    /// <summary>
    /// LaborHours takes int criteria although it sits in the string region.
    /// </summary>
    public IntCriteriaDTO LaborHours { get; set; }
    public StringCriteriaDTO AutoAssignType { get; set; }
    public BooleanCriteriaDTO ShouldSuppressEmailNotifications { get; set; }
    public BooleanCriteriaDTO IsGlobalIssue { get; set; }
    public BooleanCriteriaDTO IsChildIssue { get; set; }
        
    #endregion

    #region DateTime values

    public DateTimeCriteriaDTO SubmittedDate { get; set; }
    public DateTimeCriteriaDTO EnteredDate { get; set; }
    public DateTimeCriteriaDTO ClosedDate { get; set; }
    public DateTimeCriteriaDTO AssignedDate { get; set; }
    public DateTimeCriteriaDTO ReopenedDate { get; set; }
    /// <summary>
    /// TargetDate and RequiredByDate are DateOnly on IssueDTO yet are filtered with date-time
    /// criteria here, and FirstResponseTime is filtered the same way.
    /// </summary>
    public DateTimeCriteriaDTO TargetDate { get; set; }
    public DateTimeCriteriaDTO RequiredByDate { get; set; }
    /// <summary>
    /// The filter name NextActionByDate differs from the NextActionDate name on IssueDTO; use each
    /// name as it stands.
    /// </summary>
    public DateTimeCriteriaDTO NextActionByDate { get; set; }
    public DateTimeCriteriaDTO LastActivityDate { get; set; }
    public DateTimeCriteriaDTO EscalateDate { get; set; }
    public DateTimeCriteriaDTO FirstResponseTime { get; set; }
        
    #endregion

    #region Other field values
        
    public BooleanCriteriaDTO IsFirstCallResolution { get; set; }

    /// <summary>
    /// Criteria over the SubmissionMethod enum; the property shares its name with the enum type it
    /// filters.
    /// </summary>
    public EnumCriteriaDTO<SubmissionMethod> SubmissionMethod { get; set; }

    public StringCriteriaDTO CustomRecordField1 { get; set; }
    public StringCriteriaDTO CustomRecordField2 { get; set; }
    public StringCriteriaDTO CustomRecordField3 { get; set; }
    public StringCriteriaDTO CustomRecordField4 { get; set; }
    public StringCriteriaDTO CustomRecordField5 { get; set; }
    public StringCriteriaDTO Solution { get; set; }

    #endregion

    #region Referenced entities

    public UserEntityCriteriaDTO AssignedToUser { get; set; }
    public UserEntityCriteriaDTO EnteredByUser { get; set; }
    public UserEntityCriteriaDTO SubmittedByUser { get; set; }
    public UserEntityCriteriaDTO NextActionUser { get; set; }
    /// <summary>
    /// ClosedBy, ReopenedBy and LastActivityBy drop the User suffix used for the matching IssueDTO
    /// names, while the four users above keep it.
    /// </summary>
    public UserEntityCriteriaDTO ClosedBy { get; set; }
    public UserEntityCriteriaDTO ReopenedBy { get; set; }
    public UserEntityCriteriaDTO LastActivityBy { get; set; }
    public CauseEntityCriteriaDTO Cause { get; set; }
    public ClassEntityCriteriaDTO Class { get; set; }
    public ConfigItemEntityCriteriaDTO ConfigItem { get; set; }
    public IssueTypeEntityCriteriaDTO IssueType { get; set; }
    public IssueFormEntityCriteriaDTO IssueForm { get; set; }
    public LocationEntityCriteriaDTO Location { get; set; }
    public OrganizationEntityCriteriaDTO Organization { get; set; }
    public PriorityEntityCriteriaDTO Priority { get; set; }
    public ProjectEntityCriteriaDTO Project { get; set; }
    public IssueTemplateEntityCriteriaDTO IssueTemplate { get; set; }
    public ResponsibleDepartmentEntityCriteriaDTO ResponsibleDepartment { get; set; }
    public SeverityEntityCriteriaDTO Severity { get; set; }
    public ServiceLevelEntityCriteriaDTO ServiceLevel { get; set; }
    public SubStatusEntityCriteriaDTO SubStatus { get; set; }
    public SubType1EntityCriteriaDTO SubType1 { get; set; }
    public SubType2EntityCriteriaDTO SubType2 { get; set; }
    public SubType3EntityCriteriaDTO SubType3 { get; set; }
    public SubType4EntityCriteriaDTO SubType4 { get; set; }
    /// <summary>
    /// ParentIssue filters by a referenced issue, using its own issue entity criteria.
    /// </summary>
    public IssueEntityCriteriaDTO ParentIssue { get; set; }

    #endregion

    #region UDFs

    //BUG: Swagger/OpenAPI generation FAILS if supplying an object to the query string parameters when
    //     using .NET. We have a global param filter in place to fix this, but we can't use
    //     it here as the parameters are serialized to JSON so the filter cannot alter the
    //     serialized values. Thus, the swagger doc will have the complex object model in the
    //     query string which is wrong. Doing this would break client code generation so not
    //     an option.
    public IssueUdfFilterDTO Udfs { get; set; }
    
    #endregion

    #region Assets
    
    /// <summary>
    /// One asset criterion is tested against the Assets list that IssueDTO exposes for each issue.
    /// </summary>
    public AssetEntityCriteriaDTO Assets { get; set; }

    #endregion
}
