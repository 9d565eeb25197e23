namespace Obverel.Domain.Business.Authorization.Interfaces;

/// <summary>
/// A claims authorizer whose answers are kept in the cache for the current scope.
/// </summary>
public interface ICachedClaimsAuthorizer : IClaimsAuthorizer
{
}
