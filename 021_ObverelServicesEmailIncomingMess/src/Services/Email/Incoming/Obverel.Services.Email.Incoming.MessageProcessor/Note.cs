/*
 * Immutable pair of a submitting user's id and note text, both set once at construction.
 */
namespace Obverel.Services.Email.Incoming.MessageProcessor
{
    public class Note
    {
        public string SubmittingUserId { get; }
        public string Text { get; }

        public Note(string submittingUserId, string text)
        {
            SubmittingUserId = submittingUserId;
            Text = text;
        }
    }
}
