/*
 * Adds to a field-data validator the rule that its UdfId refers to an existing user-defined field
 * of the entity's own UdfType. The check is an asynchronous repository existence query built from
 * two equality filters. Validators that use it therefore contain an async rule and must be run
 * with ValidateAsync.
 */
using System.Linq.Expressions;
using FluentValidation;
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined.Interfaces;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Issue.UserDefined.IssueData;
using Obverel.Domain.Models.UserDefinedFields;
using Obverel.Domain.Models.UserDefinedFields.Issue;

namespace Obverel.Domain.Business.Issues.UserDefined.Validators;

internal static class UdfCommonRules
{
    /// <summary>
    /// udfIdExpression is an Expression so that RuleFor can name the property in errors.
    /// udfTypeSelector is only invoked per entity, so a plain delegate is enough.
    /// </summary>
    public static void AddCommonUdfRules<T>(
        AbstractValidator<T> validator,
        IUserDefinedFieldsRepository userDefinedFieldsRepository,
        Expression<Func<T, int>> udfIdExpression,
        Func<T, UdfType> udfTypeSelector)
    {
        validator
            .RuleFor(udfIdExpression)
            .MustAsync(async (entity, udfId, context, token) => await userDefinedFieldsRepository.DoesExist(
                new UserDefinedFieldFilter
                {
                    Iid = new IntFilter
                    {
                        Type = IntMatchType.Equals,
                        Values = new List<int>
                        {
                            udfId
                        }
                    },
                    KeyId = new EnumFilter<UdfType>
                    {
                        Type = EnumMatchType.Equals,
                        Values = new List<UdfType>
                        {
                            udfTypeSelector(entity)
                        }
                    }
                }
            ))
            .WithMessage("Invalid UdfId: {PropertyValue}.");
    }
}
