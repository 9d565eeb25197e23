/*
 * Two reads of user-defined field definitions: one for a given user id and one, taking no
 * arguments, for the entity.
 */
using Obverel.Domain.Models.UserDefinedFields;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.Interfaces
{
    public interface IUdfDefinitionRetrievalRepository
    {
        Task<IEnumerable<UdfDefinition>> RetrieveUdfDefinitionsForUser(string userId);

        Task<IEnumerable<UdfDefinition>> RetrieveUdfDefinitionsForEntity();
    }
}
