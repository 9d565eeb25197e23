namespace Obverel.Domain.Models.QuickNote
{
    public enum QuickNoteType
    {
        /// <summary>
        /// Renaming None would change the type string stored for untyped notes.
        /// </summary>
        None = 0,
        Issue = 1,
        KnowledgeBase = 2,

        // Names the other parts use for this enum.
        // Notes without a type: its ToString() ("None") is the type such notes are stored with.
        NoQuickNoteType = None,
    }
}
