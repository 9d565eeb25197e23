/*
 * Declares data access for configuration items. It provides a filtered, paged search that returns
 * view models, and create, update and delete calls that each take the initiating user's id. It
 * also provides list-existence and name-uniqueness checks, plus the members inherited from
 * IActivatable.
 */
using Obverel.Domain.DataAccess.Repository.Common.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.ConfigurationItems;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.ConfigurationItems.Interfaces
{
    public interface IConfigurationItemRepository: IActivatable
    {
        Task<Paged<ViewConfigurationItem>> Search(ConfigurationItemRootFilter filter);

        Task<int> Create(CreateConfigurationItem configurationItem, string initiatingUserId);

        Task Update(UpdateConfigurationItem configurationItem, string initiatingUserId);

        Task Delete(int id, string initiatingUserId);

        Task<bool> DoAllExist(System.Collections.Generic.List<int> ids);
        
        Task<bool> IsUnique(string name);

        Task<bool> IsUnique(int id, string name);


    }
}
