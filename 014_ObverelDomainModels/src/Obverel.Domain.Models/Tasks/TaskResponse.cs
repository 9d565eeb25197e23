/*
 * Task answers; Description labels None as empty and NotApplicable as N/A.
 */
using System.ComponentModel;

namespace Obverel.Domain.Models.Tasks;

public enum TaskResponse
{
	[Description("")]
	None,
	Yes,
	No,
	[Description("N/A")]
	NotApplicable,
	Complete,
	Cancel
}
