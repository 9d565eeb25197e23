/*
 * Pairs an integer area id with its presentation name.
 */
namespace Obverel.Domain.Models.AdminAuditing;

public class AreaPresentationName
{
    public int Id { get; set; }
    public string PresentationName { get; set; }
}
