namespace Obverel.Domain.Models.Subtypes;

public enum SubtypeLevel
{
	Subtype1 = 1,
	Subtype2 = 2,
	Subtype3 = 3,
	Subtype4 = 4
}
