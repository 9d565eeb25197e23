/*
 * Names the two event sub types, with fixed values 0 and 1.
 */
using Obverel.Domain.Common;

namespace Obverel.Domain.DataAccess.Models.Events;

public enum EventSubType
{
    Req = 0,
    Target = 1,
}
