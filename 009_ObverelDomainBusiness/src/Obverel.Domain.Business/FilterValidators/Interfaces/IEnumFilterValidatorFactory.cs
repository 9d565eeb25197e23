/*
 * Creates an EnumFilterValidator for any enum type T.
 */
namespace Obverel.Domain.Business.FilterValidators.Interfaces;

public interface IEnumFilterValidatorFactory
{
    EnumFilterValidator<T> Create<T>() where T : Enum;
}
