/*
 * Outcome of saving a list item, with a message for the caller.
 */
namespace Obverel.Domain.Models.User;

public class SaveUdfListItemResult
{
    public bool WasSuccessful { get; set; }
    public string Message { get; set; }
}
