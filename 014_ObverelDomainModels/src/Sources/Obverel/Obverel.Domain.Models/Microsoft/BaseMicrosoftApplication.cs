/*
 * Holds just the name, Azure instance type, tenant id and client id of a Microsoft application.
 */
namespace Obverel.Domain.Models.Microsoft;

public class BaseMicrosoftApplication
{
    public string Name { get; set; }
    public int AzureInstanceType { get; set; }
    public string TenantId { get; set; }
    public string ClientId { get; set; }
}
