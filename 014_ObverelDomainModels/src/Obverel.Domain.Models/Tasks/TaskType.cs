/*
 * Task kinds; Complete is 0, and Description labels YesNo as Yes/No.
 */
using System.ComponentModel;

namespace Obverel.Domain.Models.Tasks;

public enum TaskType
{
	Complete,
	[Description("Yes/No")]
	YesNo
}
