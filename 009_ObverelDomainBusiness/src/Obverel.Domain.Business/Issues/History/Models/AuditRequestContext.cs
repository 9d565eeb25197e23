using Obverel.Domain.Models.Issue.History.IssueAuditHistory;

namespace Obverel.Domain.Business.Issues.History.Models;

/// <summary>
/// AuditRequestContext class.
/// Process the audit request based on passed metadata fields or a default setup of fields to audit.
/// </summary>
public class AuditRequestContext
{
    public OperationType OperationType { get; }

    public int IssueIid { get; set; }

    public string? InitiatingUserId { get; set; }

    /// <summary>
    /// Gets the list of fields that need to be audited for subscribed user notifications.
    /// </summary>
    public List<AuditField> FieldsToAudit { get; private set; } = new List<AuditField>();

    /// <summary>
    /// Initializes a new instance of the <see cref="AuditRequestContext"/> class.
    /// </summary>
    /// <param name="operationType">The specific operation type to audit.</param>
    /// <param name="fieldsToAudit">The list of fields that need to be audited as a result of the update operation.</param>
    public AuditRequestContext(OperationType operationType, IEnumerable<AuditField>? fieldsToAudit = null)
    {
        this.OperationType = operationType;

        if (fieldsToAudit != null)
        {
            this.FieldsToAudit = new List<AuditField>(fieldsToAudit);
        }
        else
        {
            // Build configuration based on operation type.
            this.BuildConfiguration();
        }
    }

    private void BuildConfiguration()
    {
        switch (this.OperationType)
        {
            case OperationType.IssueCreate:
                BuildForCreateIssue();
                break;
            case OperationType.IssueEdit:
            case OperationType.IssueClose:
                BuildForIssueEdit();
                break;
            case OperationType.TaskAdd:
                BuildForTaskAdd();
                break;
            case OperationType.ApplySubstatusRule:
                BuildForSubstatusRule();
                break;
        }
    }

    private void BuildForCreateIssue()
    {
        this.FieldsToAudit = new List<AuditField>
        {
            AuditField.NaturalKey,
            AuditField.Description,
        };
    }

    private void BuildForTaskAdd()
    {
        this.FieldsToAudit = new List<AuditField>
        {
            AuditField.ReportTo,
        };
    }

    private void BuildForSubstatusRule()
    {
        this.FieldsToAudit = new List<AuditField>
        {
            AuditField.SubstatusIid,
        };
    }

    private void BuildForIssueEdit()
    {
        if (this.FieldsToAudit == null)
        {
            throw new ArgumentNullException(nameof(this.FieldsToAudit), "FieldsToAudit cannot be null for issue edit operation.");
        }
    }
}
