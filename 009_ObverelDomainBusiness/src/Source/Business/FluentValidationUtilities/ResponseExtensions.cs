/*
 * Turns a FluentValidation result into Information items for responses.
 */
using FluentValidation.Results;

using Obverel.Domain.Models;

namespace Obverel.Domain.Business.FluentValidationUtilities;

public static class ResponseExtensions
{
	public static IEnumerable<Information> ToValidationErrors(this ValidationResult result)
	{
		if (!result.IsValid)
		{
			// Each failure becomes one ValidationError; the projection is lazy, evaluated when
			// enumerated.
			return result.Errors
				.Select(e => new ValidationError
				{
					Description = e.ToString(),
					PropertyName = e.PropertyName
				});
		}

		return [];
	}
}
