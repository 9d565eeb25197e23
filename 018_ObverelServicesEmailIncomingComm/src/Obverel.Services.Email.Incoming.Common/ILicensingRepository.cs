using System.Threading.Tasks; 
using Obverel.Domain.Models.Dto;

namespace Obverel.Services.Email.Incoming.Common
{
  public interface ILicensingRepository
    {
    Task<LicenseKeyDetails> GetLicenseKeyDetails(); 
    Task<int> GetExistingAgentCount();
  }
}
