/*
 * Async contract for reading license key details and counting existing agents.
 */
using System.Threading.Tasks; 

namespace Obverel.Services.Email.Incoming.Common
{
  public interface ILicensingRepository
    {
    Task<LicenseKeyDetails> GetLicenseKeyDetails(); 
    Task<int> GetExistingAgentCount();
  }
}
