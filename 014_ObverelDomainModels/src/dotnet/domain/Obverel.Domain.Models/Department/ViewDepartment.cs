/*
 * Read model of a department; unlike ViewCause and ViewClass, it identifies audit users by
 * CreatedByUserNumber and ModifiedByUserNumber, and its CreatedDate is not nullable.
 */
namespace Obverel.Domain.Models.Department;

public class ViewDepartment
{
    /// <summary>
    /// Alias that always returns Id.
    /// </summary>
    public int Iid => Id;
    public int Id { get; set; }
    public bool IsActive { get; set; }
    public string Name { get; set; }
    public bool IsInternal { get; set; }
    public string? CreatedBy { get; set; }
    public int? CreatedByUserNumber { get; set; }
    public DateTime CreatedDate { get; set; }
    public string? ModifiedBy { get; set; }
    public int? ModifiedByUserNumber { get; set; }
    public DateTime? ModifiedDate { get; set; }
}
