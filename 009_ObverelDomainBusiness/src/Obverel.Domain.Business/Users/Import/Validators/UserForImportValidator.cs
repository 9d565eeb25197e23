/*
 * Checks one imported user row field by field. Required names, lengths and formats are checked in
 * memory. Uniqueness and the existence of the organization, location and department are checked
 * through the repositories. Optional fields are checked only when filled in. Every message starts
 * with the row index, field name and value, so errors from many rows can be listed together.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using FluentValidation;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Users.Import.Interfaces;
using Obverel.Domain.Models.Department;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Location;
using Obverel.Domain.Models.User.Import;

namespace Obverel.Domain.Business.Users.Import.Validators;

/// <summary>
/// Validates one row of a Users import file, by the rules the import template's instructions state.
/// </summary>
public class UserForImportValidator : AbstractValidator<UserForImport>
{
    /// <summary>
    /// FluentValidation fills in the placeholders, so an empty first name on row 2 reads "2:
    /// FirstName () is required".
    /// </summary>
    private const string _prefix = $"{{CollectionIndex}}: {{PropertyName}} ({{PropertyValue}}) ";
    private const string _isRequiredMessage = $"{_prefix}is required";
    /// <summary>
    /// {MaxLength} is filled from the limit of the MaximumLength rule that failed.
    /// </summary>
    private const string _maxLengthMessage = $"{_prefix}must be less than {{MaxLength}} characters long";
    private const string _uniqueMessage = $"{_prefix}already exists";
    private const string _existenceMessage = $"{_prefix}does not exist";
    private const string _emailMessage = $"{_prefix}is not a valid email address";
    /// <summary>
    /// Upper bound of the allowed authentication types, and the only type that requires a source
    /// and an external user id.
    /// </summary>
    private const int _externalAuthenticationTypeId = 3;

    /// <summary>
    /// Matches any character other than letters, digits, underscore, hyphen, dot, parentheses and
    /// @. So "j.doe@x" passes and "j doe" fails on its space.
    /// </summary>
    private readonly Regex _invalidUserIdRegex = new("[^\\w\\-\\.\\(\\)\\@]");

    public UserForImportValidator(
        IUserImportRepository userImportRepository,
        IOrganizationRepository organizationRepository,
        ILocationsRepository locationsRepository,
        IDepartmentRepository departmentRepository)
    {
        // Stop ends the chain at the first failure. NotEmpty therefore shields Trim from null, and
        // the uniqueness query runs only for ids that passed every local check.
        RuleFor(u => u.UserID)
            .Cascade(CascadeMode.Stop)
            .NotEmpty().WithMessage(_isRequiredMessage)
            .MaximumLength(50).WithMessage(_maxLengthMessage)
            .Must(id => _invalidUserIdRegex.Matches(id.Trim()).Count == 0).WithMessage($"{_prefix}must not contain invalid characters")
            .MustAsync(async (id, cancellation) => await userImportRepository.IsUserIdUnique(id)).WithMessage(_uniqueMessage);

        RuleFor(u => u.FirstName)
            .NotEmpty().WithMessage(_isRequiredMessage)
            .MaximumLength(50).WithMessage(_maxLengthMessage);

        RuleFor(u => u.LastName)
            .NotEmpty().WithMessage(_isRequiredMessage)
            .MaximumLength(50).WithMessage(_maxLengthMessage);

        // There is no required rule, so every row's organization id, whatever its value, goes to
        // the lookup and must find an organization.
        RuleFor(u => u.PrimaryOrganizationID)
            .MustAsync(async (id, token) => await organizationRepository.GetOrganizationAsync(id) is not null).WithMessage(_existenceMessage);

        RuleFor(u => u.TimeZoneID)
            .NotEmpty().WithMessage(_isRequiredMessage);

        // Inclusive range: 1, 2 and 3 pass; 0 or 4 fail.
        RuleFor(u => u.AuthenticationTypeId)
            .InclusiveBetween(1, _externalAuthenticationTypeId).WithMessage($"{_prefix}is not a valid authentication type");

        When(u => u.AuthenticationTypeId == _externalAuthenticationTypeId, () =>
        {
            RuleFor(u => u.AuthenticationSource).NotEmpty().WithMessage(_isRequiredMessage);
            RuleFor(u => u.AuthenticationUserId).NotEmpty().WithMessage(_isRequiredMessage);
        });

        // Location is optional; the existence query runs only when it has text.
        When(u => !string.IsNullOrEmpty(u.LocationID), () =>
        {
            RuleFor(u => u.LocationID)
                .MustAsync(async (id, token) => await locationsRepository.ExistsAsync(new LocationFilter { Id = StringFilter.MatchAny(id) }))
                .WithMessage(_existenceMessage);
        });

        // Zero or a negative value means no department, so only positive ids are looked up.
        When(u => u.DepartmentID > 0, () =>
        {
            RuleFor(u => u.DepartmentID)
                .MustAsync(async (id, token) => await DepartmentExistsInActiveState(id, departmentRepository))
                .WithMessage($"{_prefix}does not exist or is not active");
        });

        RuleFor(u => u.Address1).MaximumLength(50).WithMessage(_maxLengthMessage);
        RuleFor(u => u.Address2).MaximumLength(50).WithMessage(_maxLengthMessage);
        RuleFor(u => u.City).MaximumLength(50).WithMessage(_maxLengthMessage);
        RuleFor(u => u.Phone).MaximumLength(50).WithMessage(_maxLengthMessage);
        RuleFor(u => u.State).MaximumLength(20).WithMessage(_maxLengthMessage);
        RuleFor(u => u.Zip).MaximumLength(20).WithMessage(_maxLengthMessage);
        RuleFor(u => u.Country).MaximumLength(20).WithMessage(_maxLengthMessage);

        When(u => !string.IsNullOrEmpty(u.Email), () =>
        {
            RuleFor(u => u.Email)
                .MaximumLength(100).WithMessage(_maxLengthMessage)
                .EmailAddress().WithMessage(_emailMessage);
        });

        // Sms is validated as an email address with the same 100-character limit as Email.
        When(u => !string.IsNullOrEmpty(u.Sms), () =>
        {
            RuleFor(u => u.Sms)
                .MaximumLength(100).WithMessage(_maxLengthMessage)
                .EmailAddress().WithMessage(_emailMessage);
        });

        RuleFor(u => u.UdfText1).MaximumLength(50).WithMessage(_maxLengthMessage);
        RuleFor(u => u.UdfText2).MaximumLength(50).WithMessage(_maxLengthMessage);
        RuleFor(u => u.UdfText3).MaximumLength(50).WithMessage(_maxLengthMessage);

        // Parsed with the invariant culture, which reads month first, so a day-first date whose
        // day is above 12 fails.
        When(u => !string.IsNullOrEmpty(u.UdfDate1), () =>
        {
            RuleFor(u => u.UdfDate1)
                .Must(date => DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
                .WithMessage($"{_prefix}is not a valid date");
        });
    }

    /// <summary>
    /// True only when the search for this id among active departments returns exactly one item with
    /// that id. An inactive department therefore fails the same way as a missing one.
    /// </summary>
    private static async Task<bool> DepartmentExistsInActiveState(int departmentId, IDepartmentRepository departmentRepository)
    {
        var result = await departmentRepository.Search(new DepartmentFilter
        {
            Id = departmentId,
            IsActive = true
        });

        return result.TotalItems == 1 && result.Items.Any(d => d.Id == departmentId);
    }
}
