/*
 * Maps a field, keyed by string table id and id, to a presentation name.
 */
namespace Obverel.Domain.Models.AdminAuditing;

public class FieldPresentationName
{
    public string TableId { get; set; }
    public string Id { get; set; }
    public string PresentationName { get; set; }

}
