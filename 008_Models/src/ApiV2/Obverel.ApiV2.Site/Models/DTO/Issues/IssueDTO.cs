using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Issues;

[SwaggerSchema(Description = "__Readonly_Model",
    Required = new[]
    {
        "Iid", "Id", "IssueNumber", "LaborHours", "AutoAssignType", "IsGlobalIssue", "IsChildIssue",
        "ParentIssue", "EnteredByUser", "EnteredDate", "ClosedByUser", "ClosedDate",
        "AssignedDate", "ReopenedByUser", "ReopenedDate", "NextActionDate", "LastActivityByUser",
        "LastActivityDate", "EscalateDate", "FirstResponseTime", "IsFirstCallResolution", "SubmissionMethod",
        "AdjustedTimeOpen", "TotalTimeOpen", 
        "IsOpen",
        "Subject", "Solution", "CustomRecordField1",
        "CustomRecordField2", "CustomRecordField3", "CustomRecordField4", "CustomRecordField5",
        "Description", "SubmittedDate", "TargetDate", "RequiredByDate",
        "ShouldSuppressEmailNotifications", "IssueTemplate", "AssignedToUser", "SubmittedByUser",
        "NextActionUser", "IssueForm", "ServiceLevel", "Cause", "Class", "ConfigItem",
        "IssueType", "Location", "Organization", "Priority", "Project", "ResponsibleDepartment",
        "Severity", "SubStatus", "SubType1", "SubType2", "SubType3", "SubType4", "Assets", "Udfs"
    })]
public class IssueDTO : IssueDTOBase
{
    #region Core data fields

    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public bool IsOpen { get; set; }

    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public string Subject { get; set; }

    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public string Solution { get; set; }

    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public string Description { get; set; }

    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public string CustomRecordField1 { get; set; }

    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public string CustomRecordField2 { get; set; }

    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public string CustomRecordField3 { get; set; }

    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public string CustomRecordField4 { get; set; }

    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public string CustomRecordField5 { get; set; }

    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public DateTimeOffset? SubmittedDate { get; set; }

    [SwaggerSchema(ReadOnly = true, Nullable = true)]
    public DateOnly? TargetDate { get; set; }

    [SwaggerSchema(ReadOnly = true, Nullable = true)]
    public DateOnly? RequiredByDate { get; set; }

    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public bool ShouldSuppressEmailNotifications { get; set; }

    #endregion

    #region Referenced entities

    //Nullable = true here even though it says false because
    //we do NOT want an empty object in its place. The property must
    //be OMITTED if no underlying value.
    [SwaggerSchema(ReadOnly = true, Nullable = true)]
    public ReferencedEntityIntIdDTO IssueTemplate { get; set; }

    //Nullable = true here even though it says false because
    //we do NOT want an empty object in its place. The property must
    //be OMITTED if no underlying value.
    [SwaggerSchema(ReadOnly = true, Nullable = true)]
    public ReferencedEntityStringIdDTO AssignedToUser { get; set; }

    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public ReferencedEntityStringIdDTO SubmittedByUser { get; set; }

    //Nullable = true here even though it says false because
    //we do NOT want an empty object in its place. The property must
    //be OMITTED if no underlying value.
    [SwaggerSchema(ReadOnly = true, Nullable = true)]
    public ReferencedEntityStringIdDTO NextActionUser { get; set; }

    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public ReferencedEntityIntIdDTO IssueForm { get; set; }

    //Nullable = TRUE - OK because this is configured if any field has a value which
    //is intended to be returned. I.e. the outer object is what is nullable, not the
    //individual fields of it.
    [SwaggerSchema(ReadOnly = true, Nullable = true)]
    public ReferencedEntityIntIdDTO ServiceLevel { get; set; }

    //Nullable = TRUE - OK because this is configured if any field has a value which
    //is intended to be returned. I.e. the outer object is what is nullable, not the
    //individual fields of it.
    [SwaggerSchema(ReadOnly = true, Nullable = true)]
    public ReferencedEntityIntIdDTO Cause { get; set; }

    //Nullable = TRUE - OK because this is configured if any field has a value which
    //is intended to be returned. I.e. the outer object is what is nullable, not the
    //individual fields of it.
    [SwaggerSchema(ReadOnly = true, Nullable = true)]
    public ReferencedEntityIntIdDTO Class { get; set; }

    //Nullable = TRUE - OK because this is configured if any field has a value which
    //is intended to be returned. I.e. the outer object is what is nullable, not the
    //individual fields of it.
    [SwaggerSchema(ReadOnly = true, Nullable = true)]
    public ReferencedEntityIntIdDTO ConfigItem { get; set; }

    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public ReferencedEntityIntIdDTO IssueType { get; set; }

    //Nullable = TRUE - OK because this is configured if any field has a value which
    //is intended to be returned. I.e. the outer object is what is nullable, not the
    //individual fields of it.
    [SwaggerSchema(ReadOnly = true, Nullable = true)]
    public ReferencedEntityStringIdDTO Location { get; set; }

    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public ReferencedEntityIntIdDTO Organization { get; set; }

    //Nullable = TRUE - OK because this is configured if any field has a value which
    //is intended to be returned. I.e. the outer object is what is nullable, not the
    //individual fields of it.
    [SwaggerSchema(ReadOnly = true, Nullable = true)]
    public ReferencedEntityIntIdDTO Priority { get; set; }

    //Nullable = TRUE - OK because this is configured if any field has a value which
    //is intended to be returned. I.e. the outer object is what is nullable, not the
    //individual fields of it.
    [SwaggerSchema(ReadOnly = true, Nullable = true)]
    public ReferencedEntityIntIdDTO Project { get; set; }

    //Nullable = TRUE - OK because this is configured if any field has a value which
    //is intended to be returned. I.e. the outer object is what is nullable, not the
    //individual fields of it.
    [SwaggerSchema(ReadOnly = true, Nullable = true)]
    public ReferencedEntityIntIdDTO ResponsibleDepartment { get; set; }

    //Nullable = TRUE - OK because this is configured if any field has a value which
    //is intended to be returned. I.e. the outer object is what is nullable, not the
    //individual fields of it.
    [SwaggerSchema(ReadOnly = true, Nullable = true)]
    public ReferencedEntityIntIdDTO Severity { get; set; }

    //Nullable = TRUE - OK because this is configured if any field has a value which
    //is intended to be returned. I.e. the outer object is what is nullable, not the
    //individual fields of it.
    [SwaggerSchema(ReadOnly = true, Nullable = true)]
    public ReferencedEntityIntIdDTO SubStatus { get; set; }

    //Nullable = TRUE - OK because this is configured if any field has a value which
    //is intended to be returned. I.e. the outer object is what is nullable, not the
    //individual fields of it.
    [SwaggerSchema(ReadOnly = true, Nullable = true)]
    public ReferencedEntityIntIdDTO SubType1 { get; set; }

    //Nullable = TRUE - OK because this is configured if any field has a value which
    //is intended to be returned. I.e. the outer object is what is nullable, not the
    //individual fields of it.
    [SwaggerSchema(ReadOnly = true, Nullable = true)]
    public ReferencedEntityIntIdDTO SubType2 { get; set; }
    
    //Nullable = TRUE - OK because this is configured if any field has a value which
    //is intended to be returned. I.e. the outer object is what is nullable, not the
    //individual fields of it.
    [SwaggerSchema(ReadOnly = true, Nullable = true)]
    public ReferencedEntityIntIdDTO SubType3 { get; set; }
    
    //Nullable = TRUE - OK because this is configured if any field has a value which
    //is intended to be returned. I.e. the outer object is what is nullable, not the
    //individual fields of it.
    [SwaggerSchema(ReadOnly = true, Nullable = true)]
    public ReferencedEntityIntIdDTO SubType4 { get; set; }

    [SwaggerSchema(ReadOnly = true, Nullable = true)]
    public IEnumerable<ReferencedEntityIntIdDTO> Assets { get; set; }

    #endregion

    #region Udfs
    
    //Nullable = TRUE - OK because this is configured if any field has a value which
    //is intended to be returned. I.e. the outer object is what is nullable, not the
    //individual fields of it.
    [SwaggerSchema(ReadOnly = true, Nullable = true)]
    public IssueUdfsDTO Udfs { get; set; }

    #endregion
}

public class IssueUdfsDTO
{
    public IEnumerable<Udfs.TextUdfDTO> Text { get; set; } = new List<Udfs.TextUdfDTO>();
    public IEnumerable<Udfs.LargeTextUdfDTO> LargeText { get; set; } = new List<Udfs.LargeTextUdfDTO>();
    public IEnumerable<Udfs.ListUdfDTO> List { get; set; } = new List<Udfs.ListUdfDTO>();
    public IEnumerable<Udfs.DateUdfDTO> Date { get; set; } = new List<Udfs.DateUdfDTO>();
    public IEnumerable<Udfs.DecimalUdfDTO> Decimal { get; set; } = new List<Udfs.DecimalUdfDTO>();
    public IEnumerable<Udfs.NumberUdfDTO> Number { get; set; } = new List<Udfs.NumberUdfDTO>();
    public IEnumerable<Udfs.YesNoUdfDTO> YesNo { get; set; } = new List<Udfs.YesNoUdfDTO>();
    public IEnumerable<Udfs.HyperlinkUdfDTO> Hyperlink { get; set; } = new List<Udfs.HyperlinkUdfDTO>();
    public IEnumerable<Udfs.AssociatedIssueUdfDTO> AssociatedIssue { get; set; } = new List<Udfs.AssociatedIssueUdfDTO>();
    public IEnumerable<Udfs.ListMultiSelectUdfDTO> MultiSelectList { get; set; } = new List<Udfs.ListMultiSelectUdfDTO>();
}
