namespace Obverel.Domain.Models.UserDefinedFields;

public enum UdfFieldWidth
{
	Tiny = 1,
	Small = 2,
	Medium = 3,
	Large = 4,
	ExtraLarge = 5,
	TwoExtraLarge = 6,
	ThreeExtraLarge = 7,
	FourExtraLarge = 8,
	FiveExtraLarge = 9,

	// Names the other parts use for this enum.
	Undefined = 0,
	/// <summary>
	/// Five equals ExtraLarge, which is 5, not FiveExtraLarge at 9.
	/// </summary>
	Five = ExtraLarge,
}
