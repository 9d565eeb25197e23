/*
 * Four integer audit counts: existing, new, pending and applied.
 */
namespace Obverel.Domain.Models.AssetManagement;

public class AuditSummary
{
    public int Existing { get; set; }
    public int New { get; set; }
    public int Pending { get; set; }
    public int Applied { get; set; }
}
