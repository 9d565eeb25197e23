/*
 * Contract for fetching the custom screen field definitions that apply to one issue type.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces
{
    public interface ICustomScreenRepository
    {
        Task<IEnumerable<CustomScreenDefinition>> GetCustomScreen(int issueTypeId);
    }
}
