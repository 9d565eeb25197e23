namespace Obverel.Domain.Models.User;

public enum RecordType
{
	/// <summary>
	/// Unknown is 0, so an unset RecordType reads as Unknown.
	/// </summary>
	Unknown = 0,
	Group = 1,
	Template = 2,
	User = 3,

	// Names the other parts use for this enum.
	Edit = User,
	Persistent = User,
	// Any record type: the user query builder adds no record type condition for it.
	Agent = 4,
}
