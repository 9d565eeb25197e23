/*
 * Reads templates by filter, by integer number (async and synchronous) or by string id. Existence
 * checks on string ids come from IExistingEntityRepository<string>.
 */
using Obverel.Domain.Models.Template;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.Interfaces
{
    public interface ITemplateRepository: IExistingEntityRepository<string>
    {
        Task<IEnumerable<Template>> Get(TemplateFilter filter);

        Task<Template> GetByIidAsync(int userNumber);

        Template GetByIid(int userNumber);

        Task<Template> GetById(string userId);
    }
}
