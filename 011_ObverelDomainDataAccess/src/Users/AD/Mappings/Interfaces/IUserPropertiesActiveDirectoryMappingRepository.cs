/*
 * User-property Active Directory mapping access: a filtered paged search, and reads of all
 * mappings, one by mapping id or one by user property id. Insert and update take distinct create
 * and update models, and every write takes the initiating user's id.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.Users.AD.Mappings;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.Users.AD.Mappings.Interfaces
{
    public interface IUserPropertiesActiveDirectoryMappingRepository
    {
        Task<Paged<ViewUserPropertiesActiveDirectoryMapping>> Search(UserPropertiesActiveDirectoryMappingFilter filter);
        Task<IEnumerable<ViewUserPropertiesActiveDirectoryMapping>> GetAll();
        Task<ViewUserPropertiesActiveDirectoryMapping> GetByID(int id);
        Task<ViewUserPropertiesActiveDirectoryMapping> GetByUserPropertyId(int userPropertyId);
        Task Update(UpdateUserPropertiesActiveDirectoryMapping userPropertiesActiveDirectoryMapping, string initiatingUserId);
        Task Insert(CreateUserPropertiesActiveDirectoryMapping userPropertiesActiveDirectoryMapping, string initiatingUserId);
        Task Delete(int id, string initiatingUserId);
    }
}
