/*
 * Input for editing a note's name and snippet by id; type and owner are not carried.
 */
namespace Obverel.Domain.Models.QuickNote;

public class QuickNoteUpdate
{
    public string Name { get; set; }
    public string Snippet { get; set; }
    public int Id { get; set; }
}
