namespace Obverel.Domain.Business.Authorization;

/// <summary>
/// The outcome of validating a token, carrying <typeparamref name="T"/> when it is valid.
/// </summary>
public class ValidationResult<T>
{
    private ValidationResult(bool isValid, T token)
    {
        IsValid = isValid;
        Token = token;
    }

    public static ValidationResult<T> Invalid => new(false, default);

    public bool IsValid { get; }

    public T Token { get; }

    public static ValidationResult<T> Valid(T token) => new(true, token);
}
