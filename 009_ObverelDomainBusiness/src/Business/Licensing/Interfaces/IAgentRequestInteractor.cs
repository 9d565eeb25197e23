using Obverel.Domain.Business.Licensing.Models;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Licensing.Interfaces
{
    public interface IAgentRequestInteractor
    {
        /// <summary>
        /// Handles workflows to securely communicate with the license server.
        /// </summary>
        /// <param name="agentRequest"></param>
        /// <param name="initiatingUser"></param>
        /// <returns></returns>
        Task<ServiceLayerResponse> Request(AgentRequest agentRequest, IUserIds initiatingUser);
    }
}
