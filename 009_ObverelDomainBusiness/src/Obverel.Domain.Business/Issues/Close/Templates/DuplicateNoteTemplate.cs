using System.Net;
using Obverel.Domain.Business.Issues.Close.Models;

namespace Obverel.Domain.Business.Issues.Close.Templates;

/// <summary>
/// Text of the notes written on the parent and on the child issue when an issue is closed as a duplicate.
/// </summary>
public class DuplicateNoteTemplate
{
    private readonly string _issueLabel;
    private readonly DuplicateCloseNoteContext _context;

    /// <remarks>The site address is taken by the callers' signature; the notes name issues by number only.</remarks>
    public DuplicateNoteTemplate(string issueLabel, DuplicateCloseNoteContext context, string siteUrl)
    {
        _issueLabel = issueLabel;
        _context = context;
    }

    /// <summary>Note on the parent: which issue was closed as its duplicate.</summary>
    public string BuildParentNote(bool useHtml)
    {
        var child = $"#{_context.ChildIssueNumber}";
        // The subject and the user's display name are HTML-encoded only for the HTML form; plain
        // text keeps them unchanged.
        var subject = useHtml ? WebUtility.HtmlEncode(_context.Subject) : _context.Subject;
        var user = useHtml ? WebUtility.HtmlEncode(_context.InitiatingUserDisplayName) : _context.InitiatingUserDisplayName;
        // For example, label "Ticket", child 12 and subject "S" give "Ticket #12 (S) was closed by
        // U as a duplicate of this Ticket." The label is inserted without encoding.
        var text = $"{_issueLabel} {child} ({subject}) was closed by {user} as a duplicate of this {_issueLabel}.";
        return useHtml ? $"<p>{text}</p>" : text;
    }

    /// <summary>Note on the child: which issue it duplicates.</summary>
    public string BuildChildNote(bool useHtml)
    {
        var parent = $"#{_context.ParentIssueNumber}";
        var user = useHtml ? WebUtility.HtmlEncode(_context.InitiatingUserDisplayName) : _context.InitiatingUserDisplayName;
        // The child note leaves out the parent's subject and names the parent by number only.
        var text = $"This {_issueLabel} was closed by {user} as a duplicate of {_issueLabel} {parent}.";
        return useHtml ? $"<p>{text}</p>" : text;
    }
}
