/*
 * Explicit values 1 to 3 leave 0 without a name.
 */
namespace Obverel.ApiV2.Site.Models.DTO.Users
{
    public enum UserAuthenticationType
    {
        Obverel = 1,
        LDAP = 2,
        OAuthOIDC = 3
    }

}
