/*
 * Exposes the static license key decoder through the ILicenseKeyReader interface, so callers can
 * receive decoding by injection and have it substituted.
 */
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Licensing.Common.LicenseKeyModel;

namespace Obverel.Domain.Business.Licensing;

public class LicenseKeyReaderStaticWrapper : ILicenseKeyReader
{
    public LicenseKeyModel Decode(string licenseKey)
    {
        return LicenseKey.Reader.LicenseKeyReader.Decode(licenseKey);
    }
}
