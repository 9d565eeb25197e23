namespace Obverel.Domain.Models.AuthenticationProvider;

public enum ProviderType
{
    Adfs = 1,
    AzureAd = 2,
    Oauth = 3,
    Google = 4
}
