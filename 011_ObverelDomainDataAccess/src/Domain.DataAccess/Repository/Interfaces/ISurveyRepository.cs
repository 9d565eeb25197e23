/*
 * Stores survey attachments and responses, and reads and updates a per-category next available id,
 * which GetNextAvailableId may return as null.
 */
using System.Threading.Tasks;
using Obverel.Domain.Models.Surveys;

namespace Obverel.Domain.DataAccess.Repository.Interfaces
{
    public interface ISurveyRepository
    {
        Task InsertAttachment(SurveyAttachment attachment);

        Task InsertSurveyResponse(SurveyResponse response);

        Task<int?> GetNextAvailableId(string category);

        Task UpdateNextAvailableId(int id, string category);
    }
}
