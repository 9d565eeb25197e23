/*
 * Validates a request to create a Microsoft application: ids and name are required, the instance
 * type must be 1 to 4, and credential fields are checked by auth method.
 */
using FluentValidation;
using Obverel.Domain.Models.Microsoft;

namespace Obverel.Domain.Business.Microsoft.Validators;

public class CreateMicrosoftApplicationValidator : AbstractValidator<CreateMicrosoftApplication>
{
    public CreateMicrosoftApplicationValidator()
    {
        RuleFor(o => o.TenantId).NotEmpty().MaximumLength(250);
        RuleFor(o => o.ClientId).NotEmpty().MaximumLength(250);
        RuleFor(o => o.Name).NotEmpty();
        RuleFor(o => o.AzureInstanceType).InclusiveBetween(1, 4);
        RuleFor(o => o.AuthMethod).IsInEnum();
        // With Secret auth a client secret is required and a certificate password must be absent.
        When(o => o.AuthMethod == MicrosoftApplicationAuthMethod.Secret, () =>
        {
            RuleFor(o => o.ClientSecret).NotEmpty();
            RuleFor(o => o.CertificatePassword).Empty();
        });
        // Certificate rules apply only once a file name, size or password is given, so a bare
        // Certificate request passes without them.
        When(o => o.AuthMethod == MicrosoftApplicationAuthMethod.Certificate && (!string.IsNullOrWhiteSpace(o.CertificateFileName) || o.CertificateSize > 0 || !string.IsNullOrWhiteSpace(o.CertificatePassword)), () =>
        {
            RuleFor(o => o.CertificateFileName).NotEmpty();
            RuleFor(o => o.CertificateSize).GreaterThan(0);
            RuleFor(o => o.ClientSecret).Empty();
        });
    }
}
