/*
 * Control record holding the TOS acceptance date, who accepted it, and a nullable Hosted flag.
 */
namespace Obverel.Domain.Models.ControlTOS;

public class Control
{
    public int ControlID { get; set; }
    public DateTime? TOSAcceptedDate { get; set; }
    public string? TOSAcceptedBy { get; set; }
    public bool? Hosted { get; set; }
}
