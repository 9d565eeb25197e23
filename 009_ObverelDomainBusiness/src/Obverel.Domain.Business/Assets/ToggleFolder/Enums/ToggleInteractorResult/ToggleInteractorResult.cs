/*
 * Outcomes a toggle operation can report, from success through pending.
 */
namespace Obverel.Domain.Business
{
    public enum ToggleInteractorResult
    {
        Success,
        ConflictWithResourceState,
        NotFound,
        NotAuthorized,
        Failure,
        Pending
    }
}
