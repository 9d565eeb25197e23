// Plain stand-in for Google.Apis.Admin.Directory.directory_v1 (not served): the Admin SDK directory service.
// Google's servers cannot be reached from this build, so every request fails plainly when executed.
using Google.Apis.Services;

namespace Google.Apis.Admin.Directory.directory_v1;

public class DirectoryService
{
    public DirectoryService(BaseClientService.Initializer initializer)
    {
        Initializer = initializer;
        Chromeosdevices = new ChromeosdevicesResource();
        Mobiledevices = new MobiledevicesResource();
    }

    public BaseClientService.Initializer Initializer { get; }

    public ChromeosdevicesResource Chromeosdevices { get; }

    public MobiledevicesResource Mobiledevices { get; }

    internal static Task<T> Unavailable<T>() =>
        Task.FromException<T>(new NotSupportedException("Google's directory service is not available in this build (stand-in)."));
}
