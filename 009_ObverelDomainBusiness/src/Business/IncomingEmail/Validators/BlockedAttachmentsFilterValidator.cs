/*
 * Extends the generic filter validator for blocked attachments with one rule that delegates the
 * IsHashOutdated boolean filter to the injected BooleanFilter validator.
 */
using FluentValidation;
using Obverel.Domain.Models.Attachments;

namespace Obverel.Domain.Business.IncomingEmail.Validators
{
    public class BlockedAttachmentsFilterValidator : FilterValidator<BlockedAttachmentsFilter, BlockedAttachmentSortOptions>
    {
        public BlockedAttachmentsFilterValidator(IValidator<Models.Filters.FieldFilters.BooleanFilter> booleanValidator)
        {
             RuleFor(ba => ba.IsHashOutdated).SetValidator(booleanValidator);
        }
    }
}
