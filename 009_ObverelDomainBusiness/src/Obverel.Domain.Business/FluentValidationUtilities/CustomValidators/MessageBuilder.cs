namespace Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;

/// <summary>
/// Builds the messages that validators give for the common rules (FluentValidation fills in {PropertyName}).
/// </summary>
public static class MessageBuilder
{
    public static string Required => "{PropertyName} is required.";

    public static string MaximumLength(int maximumLength) =>
        $"{{PropertyName}} must be {maximumLength} characters or fewer.";
}
