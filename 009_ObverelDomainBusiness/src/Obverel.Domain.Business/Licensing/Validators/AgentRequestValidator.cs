/*
 * Rules for an agent request: Request and Name are capped at 500 characters, and Email must be
 * present and contain an address.
 */
using FluentValidation;
using FluentValidation.Validators;
using Obverel.Domain.Business.Licensing.Models;

namespace Obverel.Domain.Business.Licensing.Validators;

public class AgentRequestValidator : AbstractValidator<AgentRequest>
{
    public AgentRequestValidator()
    {
        RuleFor(ar => ar.Request).MaximumLength(500);
        RuleFor(ar => ar.Email).EmailAddress(EmailValidationMode.AspNetCoreCompatible).NotEmpty().MaximumLength(500);
        // With Cascade Stop, int.Parse runs only after TryParse succeeds. "abc" and the
        // overflowing "99999999999" fail as not a number, "-3" fails the zero check, and
        // "00000000001" parses but breaks the 10-character limit.
        RuleFor(ar => ar.Agents)
            .Cascade(CascadeMode.Stop)
            .Must(a => int.TryParse(a, out _))
            .WithMessage("Agents must be a number")
            .Must(m => int.Parse(m) >= 0)
            .WithMessage("Agents must be greater then or equal to zero")
            .MaximumLength(10);
        RuleFor(ar => ar.Name).NotEmpty().MaximumLength(500);
    }
}
