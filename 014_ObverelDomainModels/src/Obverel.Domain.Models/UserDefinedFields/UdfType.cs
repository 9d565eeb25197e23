namespace Obverel.Domain.Models.UserDefinedFields;

public enum UdfType
{
	Text = 1,
	LargeText = 2,
	List = 3,
	Date = 4,
	Decimal = 5,
	Number = 6,
	YesNo = 7,
	Hyperlink = 8,
	AssociatedIssue = 9,
	MultiSelect = 10
}
