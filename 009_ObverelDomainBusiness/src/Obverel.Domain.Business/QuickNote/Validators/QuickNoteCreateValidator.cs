/*
 * Validates input for a new quick note: Snippet must be non-empty, and Name must be non-empty and
 * at most 50 characters.
 */
using FluentValidation;
using Obverel.Domain.Models.QuickNote;

namespace Obverel.Domain.Business.QuickNote.Validators;

public class QuickNoteCreateValidator : AbstractValidator<QuickNoteCreate>
{
    public QuickNoteCreateValidator()
    {
        RuleFor(x => x.Snippet)
            .NotEmpty();

        RuleFor(x => x.Name)
            .NotEmpty()
            .MaximumLength(50);
    }
}
