/*
 * Event subtypes with fixed values; Target is zero and so is the default.
 */
namespace Obverel.Domain.Models.Calendar
{
    public enum EventSubType
    {
        Target = 0,
        Req = 1
    }
}
