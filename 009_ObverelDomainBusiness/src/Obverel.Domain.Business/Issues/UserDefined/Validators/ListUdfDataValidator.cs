/*
 * Validates list user-defined field issue data: shared UDF rules check UdfId and UdfType, and a
 * non-null Value must name an existing list item of that same field, checked through the
 * list-items repository.
 */
using FluentValidation;
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined.Interfaces;
using Obverel.Domain.DataAccess.Repository.UserDefined.Issue.ListItems.Interfaces;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Issue.UserDefined.IssueData;
using Obverel.Domain.Models.UserDefinedFields.Issue;
using Obverel.Domain.Models.UserDefinedFields.Issue.ListItems;

namespace Obverel.Domain.Business.Issues.UserDefined.Validators;

public class ListUdfDataValidator : AbstractValidator<CreateListUdfIssueData>
{
    public ListUdfDataValidator(
        IUserDefinedFieldsRepository userDefinedFieldsRepository,
        IUdfListItemsRepository udfListItemsRepository
    )
    {
        UdfCommonRules.AddCommonUdfRules(this, userDefinedFieldsRepository, x => x.UdfId, x => x.UdfType);

        // The filter requires both the item id and the parent field id, so Value 7 with UdfId 3
        // passes only if item 7 exists under field 3.
        RuleFor(t => t.Value)
            .MustAsync(
                async (udf, value, token) => await udfListItemsRepository.DoesExist(
                    new UdfListItemFilter
                    {
                        Iid = new IntFilter
                        {
                            Type = IntMatchType.Equals,
                            Values = new List<int> { value.GetValueOrDefault() }
                        },
                        ParentUserDefinedField = new ReferencedEntityIntIdFilter
                        {
                            Iid = new IntFilter
                            {
                                Type = IntMatchType.Equals,
                                Values = new List<int> { udf.UdfId }
                            },
                        }
                    }
                )
            )
            .WithMessage("Invalid List UDF: {PropertyValue}")
            .When(t => t.Value is not null);
    }
}
