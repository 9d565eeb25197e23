/*
 * Declares asynchronous translation setup for an entity, by id and type, and a synchronous string
 * Translate.
 */
using System.Threading.Tasks;
using Obverel.Domain.Models.Translation;

namespace Obverel.Domain.Business.Translation.Interfaces
{
    public interface IEntityTranslator
    {
        Task SetupTranslation(string entityId, EntityType entityType);
        string Translate(string input);
    }
}
