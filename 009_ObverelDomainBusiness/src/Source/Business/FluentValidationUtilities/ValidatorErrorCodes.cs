/*
 * Exposes error-code strings, each equal to its own property name, e.g. DoesNotExist returns
 * "DoesNotExist".
 */
namespace Obverel.Domain.Business.FluentValidationUtilities;

public class ValidatorErrorCodes
{
	public static string DoesNotExist => nameof(DoesNotExist);
	public static string IsNotUnique => nameof(IsNotUnique);
	public static string IsNotMemberOf => nameof(IsNotMemberOf);
}
