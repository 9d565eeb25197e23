/*
 * Collects OAuth 2.0 and OpenID Connect authorization request parameters for building an authorize
 * URL. Only ClientId and Scope are declared non-nullable, and Extra holds any further name-value
 * pairs.
 */
namespace Obverel.Domain.Models.OAuth
{
    public class CreateAuthorizeUrlRequest
    {
        /// <summary>
        /// null! silences nullable warnings; the value is still null until set.
        /// </summary>
        public string ClientId { get; set; } = null!;
        public string? ResponseType { get; set; }
        public string Scope { get; set; } = null!;
        public string? RedirectUri { get; set; }
        /// <summary>
        /// PKCE parameters: the challenge derived from a code verifier, and the method used to
        /// derive it, such as S256.
        /// </summary>
        public string? CodeChallenge { get; set; }
        public string? CodeChallengeMethod { get; set; }
        public string? Display { get; set; }
        public string? Prompt { get; set; }
        public int? MaxAge { get; set; }
        public string? UiLocales { get; set; }
        public string? IdTokenHint { get; set; }
        public string? LoginHint { get; set; }
        public string? AcrValues { get; set; }
        public string? ResponseMode { get; set; }
        public string? State { get; set; }
        public string? Nonce { get; set; }
        public IDictionary<string, string>? Extra { get; set; }
    }
}
