namespace Obverel.Domain.Models.AuthenticationProvider;

public enum ProviderType
{
    Adfs = 1,
    AzureAd = 2,
    Oauth = 3,
    Google = 4,

    // Names the other parts use for this enum.
    Unknown = 0,
    /// <summary>
    /// Aliases share values with the main names, so ToString of such a value may give any of its
    /// names.
    /// </summary>
    ADFS = Adfs,
    Office365 = AzureAd,
    Microsoft = AzureAd,
    WindowsAd = AzureAd,
    Password = AzureAd,
    OauthGeneric = Oauth,
    GenericOidc = Oauth,
    Generic = Oauth,
    Custom = Oauth,
}
