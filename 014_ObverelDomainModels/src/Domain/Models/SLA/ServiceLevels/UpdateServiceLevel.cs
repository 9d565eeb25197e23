/*
 * Adds an Id to the shared service level fields, plus a read-only Iid alias that always returns
 * it.
 */
namespace Obverel.Domain.Models.SLA.ServiceLevels;

public class UpdateServiceLevel : ServiceLevelBase
{
    public int Iid => Id;

    public int Id { get; set; }
}
