namespace Obverel.Domain.Models.UserDefinedFields;

// With the names the other parts use this enum holds more than 32 names, so ToString() looks a value up by binary
// search over the names in value order: each name of the first commit stands where that search lands, so that
// ToString() keeps answering with it (the UDF validators name the type in their messages).
// Note, WhichOne and MultiTextList are other versions' names for large text, yes/no and multi-select: the issue
// tokens, the audit history and the single-to-multi-select conversion use them so.
public enum UdfType
{
	/// <summary>
	/// Aliases may name later members; C# allows forward references within an enum.
	/// </summary>
	TextSimple = Text,
	/// <summary>
	/// Values 1 to 10 match UserDefinedFieldTypeID; 0 has no name here.
	/// </summary>
	Text = 1,
	LongText = LargeText,
	LargeText = 2,
	Note = LargeText,
	TextLarge = LargeText,
	SelectionList = List,
	List = 3,
	SingleSelectList = List,
	Date = 4,
	DateOnly = Date,
	Decimal = 5,
	UD_DECIMAL = Decimal,
	Number = 6,
	Integer = Number,
	Boolean = YesNo,
	YesNo = 7,
	WhichOne = YesNo,
	YesOrNo = YesNo,
	HyperLink = Hyperlink,
	Hyperlink = 8,
	UD_HYPERLINK = Hyperlink,
	Url = Hyperlink,
	AssociatedIssues = AssociatedIssue,
	Issue = AssociatedIssue,
	AssociatedIssue = 9,
	MultiListField = MultiSelect,
	MultiSelectList = MultiSelect,
	MultiTextList = MultiSelect,
	MultiSelect = 10,
	AutoComplete = 11,
	Email = 12,
	ImageUpload = 13,
	/// <summary>
	/// Values 14 and 15 are unassigned; Tree jumps to 16.
	/// </summary>
	Tree = 16,
}
