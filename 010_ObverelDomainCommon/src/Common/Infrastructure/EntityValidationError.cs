/*
 * Holds one validation failure: the property it concerns and the message describing it.
 */
namespace Obverel.Domain.Common.Infrastructure;

public class EntityValidationError
{
    public string? PropertyName { get; set; }

    public string? ErrorMessage { get; set; }
}
