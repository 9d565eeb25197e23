/*
 * Records a user's old and new email and whether a property changed.
 */
namespace Obverel.Domain.DataAccess.Models;

public class ProfileChangeNotification
{
    public string UserId { get; set; }

    public string OldEmail { get; set; }

    public string NewEmail { get; set; }

    public bool PropertyChanged { get; set; }
}
