/*
 * Adds the identifying Id to the shared solution fields for updates.
 */
namespace Obverel.Domain.Models.Solutions;

public class UpdateSolution : SolutionBase
{
    /// <summary>
    /// Has no setter and always mirrors Id.
    /// </summary>
    public int Iid => Id;

    public int Id { get; set; }
}
