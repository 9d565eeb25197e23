/*
 * Builds the parent and child notes for a duplicate close from a shared context, the initiating
 * user id and a site URL. Both take a useHtml flag that defaults to true.
 */
using Obverel.Domain.Business.Issues.Close.Models;
using Obverel.Domain.Models.Notes;
namespace Obverel.Domain.Business.Issues.Close.Interfaces;

public interface IDuplicateNoteFactory
{
    Note CreateParentNote(
        DuplicateCloseNoteContext context,
        string initiatingUserId,
        string siteUrl,
        bool useHtml = true);

    Note CreateChildNote(
        DuplicateCloseNoteContext context,
        string initiatingUserId,
        string siteUrl,
        bool useHtml = true);
}
