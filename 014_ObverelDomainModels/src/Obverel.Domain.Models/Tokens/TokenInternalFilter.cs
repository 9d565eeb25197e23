/*
 * Adds KeysToExclude, a nullable sequence of token key strings, to the token filter criteria.
 */
namespace Obverel.Domain.Models.Tokens;

public class TokenInternalFilter : TokenFilter
{
    public IEnumerable<string>? KeysToExclude { get; set; }
}
