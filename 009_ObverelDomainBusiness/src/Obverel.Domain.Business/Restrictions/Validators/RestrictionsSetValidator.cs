/*
 * Checks that a restriction save request agrees with its own items: every restriction's Item must
 * equal EntityType and every ItemId must equal EntityId, ignoring case, and EntityType must parse
 * as a RestrictedEntityType. For example, EntityType "report" with items whose Item is "Report"
 * passes, and an empty Restrictions collection satisfies both match rules.
 */
using System;
using System.Linq;
using FluentValidation;
using Obverel.Domain.Models.Restrictions;

namespace Obverel.Domain.Business.Restrictions.Validators
{
    public class RestrictionsSetValidator : AbstractValidator<RestrictionsSet>
    {
        public RestrictionsSetValidator()
        {
            RuleFor(rs => rs.EntityType)
                .Must((RestrictionsSet restrictionsSet, string entityType) =>
                {
                    return restrictionsSet.Restrictions.All(r => string.Equals(r.Item, entityType, StringComparison.CurrentCultureIgnoreCase));
                }).WithMessage("Entity Type and Restrictions to be saved do not match")
                .Must((string entityType) => Enum.TryParse(typeof(RestrictedEntityType), entityType, true, out var _))
                    .WithMessage((_, entityType) => $"The Entity Type '{entityType}' is invalid");

            RuleFor(rs => rs.EntityId)
                .Must((RestrictionsSet restrictionsSet, string entityId) =>
                {
                    return restrictionsSet.Restrictions.All(r => string.Equals(r.ItemId, entityId, StringComparison.CurrentCultureIgnoreCase));
                }).WithMessage("Entity Id and Restrictions to be saved do not match");
        }
    }
}
