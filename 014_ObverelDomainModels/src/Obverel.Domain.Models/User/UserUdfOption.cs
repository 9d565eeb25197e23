namespace Obverel.Domain.Models.User;

/// <summary>
/// An option of one of the user list UDFs.
/// </summary>
public class UserUdfOption
{
    public int Id { get; set; }
    public string DisplayText { get; set; }
    /// <summary>
    /// A double, so an option can sit between two others without renumbering; for example, 1.5
    /// falls between 1 and 2.
    /// </summary>
    public double DisplayOrder { get; set; }
}
