/*
 * Declares a paged search over existing custom records and a call that returns the custom record
 * table definitions. Both are scoped by the initiating user's ids.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.CustomRecordTable;
namespace Obverel.Domain.Business.CustomRecordTables.Interfaces;

public interface ICustomRecordInteractor
{
    Task<PagedServiceLayerResponse<ExistingCustomRecords>> Search(CustomRecordsFilter filter, IUserIds initiatingUser);
    Task<ServiceLayerResponse<CustomRecordsDefinitions>> GetCustomRecordTableDefinitions(IUserIds initiatingUser);
}
