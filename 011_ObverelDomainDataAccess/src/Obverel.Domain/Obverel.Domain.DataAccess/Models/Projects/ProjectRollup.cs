/*
 * Holds nullable note hours, minutes and id, a rollup Mode, and the current project id.
 */
namespace Obverel.Domain.DataAccess.Models.Projects;

public class ProjectRollup
{
    public int? NoteHours { get; set; }

    public int? NoteMinutes { get; set; }

    public int? NoteId { get; set; }

    public ProjectRollupMode Mode { get; set; }

    public int CurrentProjectId { get; set; }
}
