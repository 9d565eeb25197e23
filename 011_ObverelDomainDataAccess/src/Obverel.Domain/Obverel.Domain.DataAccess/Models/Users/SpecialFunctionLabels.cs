/*
 * Holds a table name and six field labels, all null until set, unlike the five-label class in the
 * SpecialFunctions namespace.
 */
namespace Obverel.Domain.DataAccess.Models.Users;

public class SpecialFunctionLabels
{
    public string TableName { get; set; }

    public string Field1Label { get; set; }

    public string Field2Label { get; set; }

    public string Field3Label { get; set; }

    public string Field4Label { get; set; }

    public string Field5Label { get; set; }

    public string Field6Label { get; set; }
}
