/*
 * Declares validation of an API token string, returning a result that carries a string value.
 */
namespace Obverel.Domain.Business.Authorization.Interfaces;

public interface IApiTokenHandler {
    Task<ValidationResult<string>> Validate(string token);
}
