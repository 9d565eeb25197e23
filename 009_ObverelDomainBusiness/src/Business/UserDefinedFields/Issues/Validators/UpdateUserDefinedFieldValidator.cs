/*
 * Validates an update to a user-defined field. It reuses the shared base rules, requires an Id,
 * and replaces the base name-uniqueness check with one that ignores the field's own record. It
 * also rejects any change of field type by comparing against the stored field.
 */
using FluentValidation;
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.UserDefinedFields;
using Obverel.Domain.Models.UserDefinedFields.Issue;

namespace Obverel.Domain.Business.UserDefinedFields.Issues.Validators
{
    public class UpdateUserDefinedFieldValidator : AbstractValidator<UpdateUserDefinedField>
    {
        private readonly IUserDefinedFieldsRepository _udfRepository;

        public UpdateUserDefinedFieldValidator(IUserDefinedFieldsRepository udfRepository)
        {
            _udfRepository = udfRepository;

            Include(new UserDefinedFieldBaseValidator(udfRepository));

            RuleFor(u => u.Id).NotEmpty().WithMessage("Id must not be empty.");

            RuleFor(u => u.Name).MustAsync(async (udf, displayName, _) => 
                !await DoesExist(udf.Iid, displayName))
                .WithMessage("A user-defined field with a {PropertyName} of `{PropertyValue}` already exists.");
            
            RuleFor(u => u.KeyId).MustAsync(async (udf, updatedKeyId, _) => !await HasKeyIdChanged(udf.Iid, updatedKeyId))
                .WithMessage("The user-defined field type cannot be changed during an update.");
        }

        /// <summary>
        /// Searches for one exact name match and returns true only when that match belongs to
        /// another field. For example, renaming field 7 to its own name finds Iid 7 and passes,
        /// while a match on Iid 9 fails.
        /// </summary>
        private async Task<bool> DoesExist(int iid, string? displayName)
        {
            var result = await _udfRepository.Search(new AdvancedUserDefinedFieldRootFilter
            {
                PageSize = 1,
                PageNumber = 1,
                Filter = new UserDefinedFieldFilter
                {
                    Name = new StringFilter { Type = StringMatchType.Is, Values = [displayName!] }
                }
            });

            return result.Items.Any(r => r.Iid != iid);
        }
        
        /// <summary>
        /// When GetById returns null the pattern fails and the result is false, so a missing field
        /// does not trigger this rule.
        /// </summary>
        private async Task<bool> HasKeyIdChanged(int iid, UdfType updatedKeyId)
            => await _udfRepository.GetById(iid) is { } udfFromRepository && udfFromRepository.KeyId != updatedKeyId;
        
    } 
}
