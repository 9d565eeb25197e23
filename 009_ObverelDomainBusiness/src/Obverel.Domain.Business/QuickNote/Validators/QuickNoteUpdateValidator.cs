/*
 * Rejects quick note updates with an empty Snippet, or with a Name that is empty or over 50
 * characters.
 */
using FluentValidation;

namespace Obverel.Domain.Business.QuickNote.Validators
{
    public class QuickNoteUpdateValidator : AbstractValidator<Models.QuickNote.QuickNoteUpdate>
    {
        public QuickNoteUpdateValidator()
        {
            RuleFor(x => x.Snippet).NotEmpty();
            RuleFor(x => x.Name).NotEmpty().MaximumLength(50);
        }
    }
}
