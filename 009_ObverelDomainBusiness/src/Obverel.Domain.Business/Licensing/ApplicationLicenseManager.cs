using Obverel.Domain.Business.Licensing;
using Obverel.Domain.Business.Licensing.Interfaces;

namespace Obverel.Domain.Licensing;

/// <summary>
/// Holds the application licence of this installation, read from the database (licence key in the
/// [Parameters] table, connection string set with <see cref="ApplicationLicense.SetConnectionString"/>),
/// and reads it again after the key changes.
/// </summary>
public class ApplicationLicenseManager : IApplicationLicenseManager
{
    private static readonly object _sync = new();
    private static IApplicationLicense _currentApplicationLicense;

    public static IApplicationLicense CurrentApplicationLicense
    {
        get
        {
            lock (_sync)
            {
                return _currentApplicationLicense ??= ReadFromDatabase();
            }
        }
    }

    public void ReinitializeApplicationLicense(IApplicationVersion? applicationVersion = null)
    {
        lock (_sync)
        {
            var previous = _currentApplicationLicense;
            var license = ReadFromDatabase();
            if (applicationVersion is not null)
            {
                using var read = license;
                license = new ApplicationLicense(read.LicenseKeyText, applicationVersion);
            }

            _currentApplicationLicense = license;
            previous?.Dispose();
        }
    }

    private static ApplicationLicense ReadFromDatabase() => new(string.Empty, ApplicationLicense.DatabaseConnectionString);
}
