/*
 * Validates hyperlink user-defined field issue data: shared UDF rules check UdfId and UdfType,
 * then a non-blank Value must match a URL pattern and fit 256 characters.
 */
using System.Text.RegularExpressions;
using FluentValidation;
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined.Interfaces;
using Obverel.Domain.Models.Issue.UserDefined.IssueData;

namespace Obverel.Domain.Business.Issues.UserDefined.Validators;

public class HyperLinkUdfDataValidator : AbstractValidator<CreateHyperlinkUdfIssueData>
{
    /// <summary>
    /// Accepts http, https or ftp URLs with optional credentials, a dotted host whose last label
    /// has two or more characters, an optional 2 to 5 digit port and a path; NonBacktracking keeps
    /// matching linear in length.
    /// </summary>
    private readonly Regex _hyperlinkRegex =
        new Regex(@"^(?:(?:http(?:s)?|ftp):\/\/)(?:\S+(?::(?:\S)*)?@)?(?:(?:[a-z0-9\u00a1-\uffff](?:-)*)*(?:[a-z0-9\u00a1-\uffff])+)(?:\.(?:[a-z0-9\u00a1-\uffff](?:-)*)*(?:[a-z0-9\u00a1-\uffff])+)*(?:\.(?:[a-z0-9\u00a1-\uffff]){2,})(?::(?:\d){2,5})?(?:\/(?:\S)*)?$", RegexOptions.NonBacktracking);

    public HyperLinkUdfDataValidator(IUserDefinedFieldsRepository userDefinedFieldsRepository)
    {
        UdfCommonRules.AddCommonUdfRules(this, userDefinedFieldsRepository, x => x.UdfId, x => x.UdfType);

        // The When guards both checks, so null, empty or whitespace values skip them.
        RuleFor(h => h.Value)
            .Must(x => _hyperlinkRegex.IsMatch(x))
            .WithMessage("Invalid Hyperlink: {PropertyValue}")
            .MaximumLength(256)
            .When(t => !string.IsNullOrWhiteSpace(t.Value));
    }
}
