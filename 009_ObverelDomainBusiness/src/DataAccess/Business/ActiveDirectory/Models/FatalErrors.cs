/*
 * Publishes a fixed sequence holding one source-name string as the static field Sources.
 */
using System.Collections.Generic;
using FluentValidation.Validators;

namespace Obverel.Domain.Business.ActiveDirectory.Models
{
	public static class FatalErrors
	{
		public static IEnumerable<string> Sources = new string[] { "ValidatelicenseValidatableUserModelSetAgainstLicensingRulesAsync" };
	}
}
