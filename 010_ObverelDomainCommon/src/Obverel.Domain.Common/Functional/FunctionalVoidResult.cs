/*
 * Hands out the unit VoidResult, which is the never-assigned field's default value.
 */
namespace Obverel.Domain.Common.Functional;

public static class FunctionalVoidResult
{
    private static readonly VoidResult _voidResult;

    public static VoidResult Unit()
    {
        return _voidResult;
    }
}
