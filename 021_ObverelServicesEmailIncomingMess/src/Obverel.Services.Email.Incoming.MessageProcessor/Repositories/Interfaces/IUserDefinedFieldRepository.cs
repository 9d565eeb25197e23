/*
 * Contract for listing the ids of private Udfs and all Udf definitions.
 */
namespace Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;

public interface IUserDefinedFieldRepository
{
    Task<IEnumerable<int>> GetPrivateUdfs();

    Task<IEnumerable<UdfDefinition>> GetAllUdfs();
}
