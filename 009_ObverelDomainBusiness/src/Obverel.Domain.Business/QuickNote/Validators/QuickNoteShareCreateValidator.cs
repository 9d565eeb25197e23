/*
 * Validates a new quick note share: both the note Id and the ShareWithIid must be greater than
 * zero.
 */
using FluentValidation;
using Obverel.Domain.Models.QuickNote;

namespace Obverel.Domain.Business.QuickNote.Validators;

public class QuickNoteShareCreateValidator : AbstractValidator<QuickNoteShareCreate>
{
    public QuickNoteShareCreateValidator()
    {
        // A zero or negative Id fails. Must reports a generic condition message rather than a
        // GreaterThan message.
        RuleFor(x => x.QuickNoteId)
            .Must(quickNoteId => quickNoteId > 0);

        RuleFor(x => x.ShareWithIid)
            .GreaterThan(0);
    }
}
