/*
 * Validates an UpdateSeverity. The Id must refer to a stored severity, the Name must be present,
 * no longer than 50 characters and unique, and the Description must be present and no longer than
 * 256 characters. The repository lookups sit inside DependentRules, so they run only after the
 * plain checks on that same property pass.
 */
using FluentValidation;
using Obverel.Domain.DataAccess.Repository.SLA.Interfaces;
using Obverel.Domain.Models.SLA.Severities;
using System;
using System.Collections.Generic;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;

namespace Obverel.Domain.Business.SLA.Validators;

public class UpdateSeverityValidator : AbstractValidator<UpdateSeverity>
{
	public UpdateSeverityValidator(ISeverityRepository severityRepository)
	{
		RuleFor(severity => severity.Id)
			.NotNull().WithMessage(MessageBuilder.Required)
			.DependentRules(() =>
			{
				// Wraps the single id in a one-element list because the repository check works on
				// a set of ids.
				RuleFor(severity => severity.Id)
				.DoesExist(async (id) =>
				{
					return await severityRepository.DoAllExist(new List<int> { id });
				});
			});

		RuleFor(severity => severity.Name)
		   .MaximumLength(50).WithMessage(MessageBuilder.MaximumLength(50))
		   .NotEmpty().WithMessage(MessageBuilder.Required)
		   .NotNull().WithMessage(MessageBuilder.Required)
		   .DependentRules(() =>
		   {
			   // Receives the whole severity as well as the name, so the repository gets the
			   // severity's Id alongside the candidate name.
			   RuleFor(severity => severity.Name)
				.IsUnique(async (severity, name) =>
				{
					return await severityRepository.IsUnique(severity.Id, name);
				});
		   });

		RuleFor(severity => severity.Description)
		   .MaximumLength(256).WithMessage(MessageBuilder.MaximumLength(256))
		   .NotEmpty().WithMessage(MessageBuilder.Required)
		   .NotNull().WithMessage(MessageBuilder.Required);
	}
}
