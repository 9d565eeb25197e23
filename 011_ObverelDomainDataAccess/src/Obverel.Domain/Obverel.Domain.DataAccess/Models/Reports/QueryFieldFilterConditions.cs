/*
 * Pairs a field's name, integer value and type with a condition's name, value and operand, plus an
 * optional related condition id.
 */
namespace Obverel.Domain.DataAccess.Models.Reports;

public class QueryFieldFilterConditionsCombo
{
    public string FieldName { get; set; }

    public int FieldValue { get; set; }

    public string FieldType { get; set; }

    public string ConditionName { get; set; }

    public int ConditionValue { get; set; }

    public string ConditionOperand { get; set; }

    public int? RelatedConditionId { get; set; }
}
