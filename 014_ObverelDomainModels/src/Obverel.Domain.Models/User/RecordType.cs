namespace Obverel.Domain.Models.User;

public enum RecordType
{
	Unknown = 0,
	Group = 1,
	Template = 2,
	User = 3
}
