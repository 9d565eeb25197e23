/*
 * Kinds of entity a restriction can apply to, numbered explicitly 0 through 11.
 */
namespace Obverel.Domain.Models.Restrictions;

public enum RestrictedEntityType
{
	IssueHubTab = 0,
	IssueType = 1,
	KBArticle = 2,
	KBCategory = 3,
	SubType1 = 4,
	SubType2 = 5,
	SubType3 = 6,
	SubType4 = 7,
	Task = 8,
	TaskGroup = 9,
	CustomLinks = 10,
	QuickPick = 11
}
