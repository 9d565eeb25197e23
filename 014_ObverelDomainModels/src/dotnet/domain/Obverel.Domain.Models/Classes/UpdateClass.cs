/*
 * Changes to one class, found by Id; unlike CreateClass it can also set IsActive.
 */
namespace Obverel.Domain.Models.Classes;

public class UpdateClass
{
    /// <summary>
    /// Always returns Id.
    /// </summary>
    public int Iid => Id;
    public int Id { get; set; }
    public string? Name { get; set; }
    public double? DisplayOrder { get; set; }
    public bool? IsActive { get; set; }
}
