/*
 * Validates one GroupForImport record for import by checking field lengths, email formats and id
 * rules. It also uses the repositories to check that the id is unique and that the referenced
 * organization and department exist. Messages share a prefix naming the collection index, property
 * and value. Optional contact fields are checked only when non-empty.
 */
using System.Text.RegularExpressions;

using FluentValidation;

using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Users.Import.Interfaces;
using Obverel.Domain.Models.Department;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Group.Import;

namespace Obverel.Domain.Business.Groups.Import.Validators;

public class GroupForImportValidator : AbstractValidator<GroupForImport>
{
	/// <summary>
	/// Doubled braces keep FluentValidation placeholders literal inside the interpolated constant,
	/// giving '{CollectionIndex}: {PropertyName} ({PropertyValue}) '.
	/// </summary>
	private const string _prefix = $"{{CollectionIndex}}: {{PropertyName}} ({{PropertyValue}}) ";
	private const string _isRequiredMessage = $"{_prefix}is required";
	private const string _maxLengthMessage = $"{_prefix}must be less than {{MaxLength}} characters long";
	private const string _uniqueMessage = $"{_prefix}already exists";
	private const string _existenceMessage = $"{_prefix}does not exist";
	private const string _emailMessage = $"{_prefix}is not a valid email address";

	/// <summary>
	/// Matches any character other than word characters, hyphen, period, parentheses and @; any
	/// match rejects the id.
	/// </summary>
	private readonly Regex _invalidUserIdRegex = new("[^\\w\\-\\.\\(\\)\\@]");

	public GroupForImportValidator(
		IUserImportRepository userImportRepository,
		IOrganizationRepository organizationRepository,
		IDepartmentRepository departmentRepository)
	{
		RuleFor(u => u.DisplayName)
			.NotEmpty().WithMessage(_isRequiredMessage)
			.MaximumLength(50).WithMessage(_maxLengthMessage);

		When(u => !string.IsNullOrEmpty(u.Phone), () =>
		{
			RuleFor(u => u.Phone)
				.MaximumLength(50).WithMessage(_maxLengthMessage);
		});

		When(u => !string.IsNullOrEmpty(u.Email), () =>
		{
			RuleFor(u => u.Email)
				.MaximumLength(100).WithMessage(_maxLengthMessage)
				.EmailAddress().WithMessage(_emailMessage);
		});

		// Sms is checked as an email address, with the same limits as Email.
		When(u => !string.IsNullOrEmpty(u.Sms), () =>
		{
			RuleFor(u => u.Sms)
				.MaximumLength(100).WithMessage(_maxLengthMessage)
				.EmailAddress().WithMessage(_emailMessage);
		});

		// Round-robin groups must be agent-only.
		When(u => u.IsRoundRobin, () =>
		{
			RuleFor(u => u.IsAgentOnly)
				.Must(isAgentOnly => isAgentOnly).WithMessage("{CollectionIndex}: {PropertyName} must be true when IsRoundRobin is true");
		});

		// Cascade Stop halts at the first failure, so Trim and the regex never see an empty id,
		// and the uniqueness query runs only for ids that pass every earlier check.
		RuleFor(u => u.Id)
			.Cascade(CascadeMode.Stop)
			.NotEmpty().WithMessage(_isRequiredMessage)
			.Must(id => id.Trim().ToLower() != "admin")
				.WithMessage($"{_prefix}cannot be 'admin'")
			.MaximumLength(50).WithMessage(_maxLengthMessage)
			.Must(id => _invalidUserIdRegex.Matches(id.Trim()).Count == 0).WithMessage($"{_prefix}must not contain invalid characters")
			.MustAsync(async (id, cancellation) => await userImportRepository.IsUserIdUnique(id)).WithMessage(_uniqueMessage);

		// Runs for every record, including id zero; the organization exists when the repository
		// returns a non-null result.
		RuleFor(u => u.PrimaryOrganizationId)
			.MustAsync(async (id, token) => await OrganizationExists(id, organizationRepository)).WithMessage(_existenceMessage);

		// Department is optional, so only positive ids are looked up.
		When(u => u.DepartmentId > 0, () =>
		{
			RuleFor(u => u.DepartmentId)
				.MustAsync(async (id, token) => await DepartmentExistsInActiveState(id.GetValueOrDefault(), departmentRepository))
				.WithMessage($"{_prefix}does not exist or is not active");
		});
	}

	private static async Task<bool> OrganizationExists(int organizationId, IOrganizationRepository organizationRepository)
	{
		return await organizationRepository.GetOrganizationAsync(organizationId) is not null;
	}

	private static async Task<bool> DepartmentExistsInActiveState(int departmentId, IDepartmentRepository departmentRepository)
	{
		var result = await departmentRepository.Search(new DepartmentFilter
		{
			Id = departmentId,
			IsActive = true
		});

		// Requires exactly one active match with the same id.
		return result.TotalItems == 1 && result.Items.Any(d => d.Id == departmentId);
	}
}
