/*
 * Distinguishes a single create from a batch of many in the location validators.
 */
namespace Obverel.Domain.Business.Locations.Validators;

public enum CreateMode
{
    Single,
    Many
}
