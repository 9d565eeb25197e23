/*
 * Extends the update model with audit data, so a viewed solution carries every editable field plus
 * who created and last modified it, and when.
 */
namespace Obverel.Domain.Models.Solutions;

public class ViewSolution : UpdateSolution
{
    public string? CreatedBy { get; set; }
    public int? CreatedByUserIid { get; set; }
    public DateTime? CreatedDate { get; set; }
    public string? ModifiedBy { get; set; }
    public int? ModifiedByUserIid { get; set; }
    public DateTime? ModifiedDate { get; set; }
}
