/*
 * Holds a table label and five field labels, each starting as an empty string, so a newly created
 * instance holds no null labels.
 */
namespace Obverel.Domain.DataAccess.Models.SpecialFunctions;

public class SpecialFunctionLabels
{
    public string TableLabel { get; set; } = "";

    public string Field1Label { get; set; } = "";

    public string Field2Label { get; set; } = "";

    public string Field3Label { get; set; } = "";

    public string Field4Label { get; set; } = "";

    public string Field5Label { get; set; } = "";
}
