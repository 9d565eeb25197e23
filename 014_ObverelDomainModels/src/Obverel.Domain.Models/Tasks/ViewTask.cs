/*
 * Extends the task update model with the creator and modifier names, numeric user keys and dates,
 * all of them nullable.
 */
namespace Obverel.Domain.Models.Tasks;

public class ViewTask : UpdateTask
{
    public string? CreatedBy { get; set; }
    public int? CreatedByUserIid { get; set; }
    public DateTime? CreatedDate { get; set; }
    public string? ModifiedBy { get; set; }
    public int? ModifiedByUserIid { get; set; }
    public DateTime? ModifiedDate { get; set; }
}
