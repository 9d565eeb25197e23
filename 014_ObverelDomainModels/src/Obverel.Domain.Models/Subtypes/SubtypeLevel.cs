namespace Obverel.Domain.Models.Subtypes;

public enum SubtypeLevel
{
	Subtype1 = 1,
	Subtype2 = 2,
	Subtype3 = 3,
	Subtype4 = 4,

	// Names the other parts use for this enum.
	FirstLevel = 5,
	FourthLevel = 6,
	IssueType = 7,
	Level2 = 8,
	Level3 = 9,
	Level_1 = 10,
	One = 11,
	SecondLevel = 12,
	SubType1 = 13,
	SubType2 = 14,
	SubType3 = 15,
	SubType4 = 16,
	ThirdLevel = 17,
}
