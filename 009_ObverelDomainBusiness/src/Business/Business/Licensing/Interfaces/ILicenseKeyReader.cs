/*
 * Declares decoding of raw license key text into a LicenseKeyModel.
 */
using Obverel.Domain.Licensing.Common.LicenseKeyModel;

namespace Obverel.Domain.Business.Licensing.Interfaces;

public interface ILicenseKeyReader
{
    LicenseKeyModel Decode(string licenseKeyText);
}
