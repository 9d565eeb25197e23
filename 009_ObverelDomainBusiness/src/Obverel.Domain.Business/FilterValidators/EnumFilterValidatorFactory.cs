/*
 * Builds a new EnumFilterValidator for any enum type T on every call, keeping no state.
 */
using Obverel.Domain.Business.FilterValidators.Interfaces;

namespace Obverel.Domain.Business.FilterValidators
{
	public class EnumFilterValidatorFactory : IEnumFilterValidatorFactory
	{
		public EnumFilterValidator<T> Create<T>() where T : Enum
		{
			return new EnumFilterValidator<T>();
		}
	}
}
