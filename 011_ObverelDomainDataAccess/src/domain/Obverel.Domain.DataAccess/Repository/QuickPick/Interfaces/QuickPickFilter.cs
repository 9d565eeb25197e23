/*
 * Lists the fields a quick pick search can target, with a separate value for each privacy state.
 */
using Obverel.Domain.Models;

namespace Obverel.Domain.DataAccess.Models.QuickPick;

public enum QuickPickSearchField
{
    Name,
    DisplayOrder,
    Subject,
    IsPrivate,
    IsNotPrivate
}
