/*
 * Exposes the ErrorContainerSet that an implementing object carries as Errors.
 */
namespace Obverel.Domain.Models.User.Errors.Interfaces;

public interface IErrorContainerSet
{
    public ErrorContainerSet Errors { get; }
}
