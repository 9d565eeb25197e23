/*
 * Distinguishes a single update from a batch of many in the location validators.
 */
namespace Obverel.Domain.Business.Locations.Validators;

public enum UpdateMode
{
    Single,
    Many
}
