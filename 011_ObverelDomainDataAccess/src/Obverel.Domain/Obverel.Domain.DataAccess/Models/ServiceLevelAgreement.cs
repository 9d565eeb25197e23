/*
 * Links an agreement Id to a service level through ServiceLevelId.
 */
namespace Obverel.Domain.DataAccess.Models;

public class ServiceLevelAgreement
{
    public int Id { get; set; }

    public int ServiceLevelId { get; set; }
}
