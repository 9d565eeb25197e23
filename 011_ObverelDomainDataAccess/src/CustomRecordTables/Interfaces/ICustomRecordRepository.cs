/*
 * Two reads over custom records: a filtered, paged search of existing records and a parameterless
 * fetch of their definitions.
 */
using System.Threading.Tasks;
using Obverel.Domain.Models;
using Obverel.Domain.Models.CustomRecordTable;


namespace Obverel.Domain.DataAccess.Repository.CustomRecordTables.Interfaces
{
    public interface ICustomRecordRepository
    {
        Task<Paged<ExistingCustomRecords>> Search(CustomRecordsFilter filter);

        Task<CustomRecordsDefinitions> GetCustomRecordsDefinitions();
    }
}
