namespace Obverel.Domain.Models.Subtypes;

public enum SubtypeLevel
{
	/// <summary>
	/// Starts at 1, so default(SubtypeLevel) is 0, which names no member.
	/// </summary>
	Subtype1 = 1,
	Subtype2 = 2,
	Subtype3 = 3,
	Subtype4 = 4,

	// Names the other parts use for this enum.
	FirstLevel = Subtype1,
	Level_1 = Subtype1,
	One = Subtype1,
	SubType1 = Subtype1,
	SecondLevel = Subtype2,
	Level2 = Subtype2,
	SubType2 = Subtype2,
	ThirdLevel = Subtype3,
	Level3 = Subtype3,
	SubType3 = Subtype3,
	FourthLevel = Subtype4,
	SubType4 = Subtype4,
}
