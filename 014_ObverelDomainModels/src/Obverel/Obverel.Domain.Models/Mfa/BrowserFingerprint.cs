/*
 * Pairs the IP address and the user agent string of a browser.
 */
namespace Obverel.Domain.Models.Mfa;

public class BrowserFingerprint
{
    public string IpAddress { get; set; }
    public string UserAgent { get; set; }
}
