using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.UserDefinedFields;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.UserDefined.Interfaces
{
    public interface IIssueUdfDefinitionsInteractor
    {
        /// <summary>
        /// Retrieve all UDF field definitions for issues.
        /// </summary>
        /// <param name="initiatingUser"></param>
        Task<ServiceLayerResponse<IEnumerable<IssueUdfBasicDefinition>>> GetUserDefinedFieldDefinitions(IUserIds initiatingUser);

        /// <summary>
        /// Search UDF field definitions for issues.
        /// </summary>
        /// <param name="mappedFilter"></param>
        /// <param name="initiatingUser"></param>
        Task<ServiceLayerResponse<IEnumerable<IssueUdfBasicDefinition>>> Search(AdvancedUdfDefinitionFilter mappedFilter, IUserIds initiatingUser);
    }
}
