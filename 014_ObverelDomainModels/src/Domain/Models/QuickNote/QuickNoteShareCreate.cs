/*
 * Input for sharing one quick note with an entity of the given type.
 */
namespace Obverel.Domain.Models.QuickNote;

public class QuickNoteShareCreate
{
    public int QuickNoteId { get; set; }
    public int ShareWithIid { get; set; }
    public QuickNoteShareEntityType EntityType { get; set; }
}
