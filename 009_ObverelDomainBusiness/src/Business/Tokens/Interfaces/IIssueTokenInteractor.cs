/*
 * Declares paged token search by TokenFilter and retrieval of the token category names as strings;
 * both calls act for the initiating user.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Tokens;
using Obverel.Domain.Business.Users.Interfaces;

namespace Obverel.Domain.Business.Tokens.Interfaces
{
    public interface IIssueTokenInteractor
    {
        Task<PagedServiceLayerResponse<Token>> Search(TokenFilter filter, IUserIds initiatingUser);

        Task<ServiceLayerResponse<IEnumerable<string>>> GetCategories(IUserIds initiatingUser);
    }
}
