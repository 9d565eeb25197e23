/*
 * Validates input for creating multi-select UDF issue data. Shared UDF rules check the field id
 * and type. An async rule then checks the chosen values against the UDF list-item repository in
 * one query built from a filter per value.
 */
using FluentValidation;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined.Interfaces;
using Obverel.Domain.DataAccess.Repository.UserDefined.Issue.ListItems.Interfaces;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Issue.UserDefined.IssueData;
using Obverel.Domain.Models.UserDefinedFields;
using Obverel.Domain.Models.UserDefinedFields.Issue.ListItems;

namespace Obverel.Domain.Business.Issues.UserDefined.Validators
{
    public class MultiSelectUdfDataValidator : AbstractValidator<CreateMultiSelectUdfIssueData>
    {
        public MultiSelectUdfDataValidator(IUserDefinedFieldsRepository userDefinedFieldsRepository, IUdfListItemsRepository udfListItemsRepository)
        {
            // The shared rules take selectors for the id and the type, so the same checks serve
            // other UDF data shapes.
            UdfCommonRules.AddCommonUdfRules(this, userDefinedFieldsRepository, x => x.UdfId, x => x.UdfType);
            RuleFor(t => t.Values).MustAsync(async (udf, values, token) =>
            {
                // Each value becomes an AND filter that pairs the item id with its parent field,
                // so an item belonging to a different field does not match. For example, values 4
                // and 9 for field 12 give (4 AND 12) and (9 AND 12).
                var filters = values.Select(value =>
                        new UdfListItemFilter() { Iid = value, QueryOperator = LogicalOperator.And, ParentUserDefinedField = new ReferencedEntityIntIdFilter() { Iid = udf.UdfId } })
                    .ToList();

                // The per-value filters are nested under a single OR filter, so one repository
                // call covers every selected value.
                return await udfListItemsRepository.DoesExist(new UdfListItemFilter()
                    { QueryOperator = LogicalOperator.Or, NestedFilters = filters });

            }).WithMessage("{CollectionIndex}: {PropertyName} ({PropertyValue}) must be a valid UDF List Item.")
            .When(t => !t.Values.IsNullOrEmpty());
        }
    }
}
