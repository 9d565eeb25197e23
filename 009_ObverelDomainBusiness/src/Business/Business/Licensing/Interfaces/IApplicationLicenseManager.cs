/*
 * Declares rebuilding the application license, optionally against a supplied application version.
 */
using Obverel.Domain.DataAccess;

namespace Obverel.Domain.Business.Licensing.Interfaces;

public interface IApplicationLicenseManager
{
    void ReinitializeApplicationLicense(IApplicationVersion? applicationVersion = null);
}
