using Obverel.Domain.Business.ActiveDirectory.Models;
using System.Collections.Generic;

namespace Obverel.Domain.Business.ActiveDirectory.Interfaces
{

    public interface IActiveDirectoryUserImportInteractor
    {
        /// <summary>
        /// Returns user Sam account or empty string when user not found or not unique
        /// </summary>
        string SearchForUserSamAccountByLogin(string userLogin);
        IReadOnlyCollection<ResolvableActiveDirectoryUser> GetSearchResultContainerForDistinguishedName(string distinguishedNamePath);
        IReadOnlyCollection<ResolvableActiveDirectoryUser> GetSearchResultContainerForGroup(string groupDn);
        IReadOnlyCollection<ResolvableActiveDirectoryUser> GetSearchResultContainerForUserDistinguishedName(string userDn);
        IReadOnlyCollection<ResolvableActiveDirectoryUser> GetSearchResultContainerForUserId(string userId);
        /// <summary>
        /// distinct by login because AD could give us multiples with same login
        /// </summary>
        IReadOnlyCollection<ResolvableActiveDirectoryUser> GetSearchResultContainerForUserLoginName(string login);
    }
}
