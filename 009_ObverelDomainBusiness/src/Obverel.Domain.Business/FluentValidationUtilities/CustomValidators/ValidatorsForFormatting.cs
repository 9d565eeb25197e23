/*
 * Adds FluentValidation extension methods for string properties, each wrapping a Must predicate
 * with a WithMessage template. Where the template needs data, the predicate passes it through
 * context.MessageFormatter.AppendArgument before returning, so the placeholder is filled when the
 * rule fails. StartsWith, IsNotNullOrWhiteSpace and the hex colour check fail on null, while
 * MustNotContainMatches lets null pass.
 */
using FluentValidation;
using Obverel.Domain.Encoding;
using System.Linq;
using System.Text.RegularExpressions;

namespace Obverel.Domain.Business.FluentValidationUtilities.CustomValidators
{
    public static class ValidatorsForFormatting
    {
        public static IRuleBuilderOptions<T, string> StartsWith<T>(this IRuleBuilder<T, string> ruleBuilder, string prefix)
        {
            // Null fails the rule, and the single-argument string.StartsWith compares using the
            // current culture.
            return ruleBuilder.Must((rootObject, property, context) => {
                context.MessageFormatter.AppendArgument("StringPrefix", prefix);
                return property != null && property.StartsWith(prefix);
            }).WithMessage("{PropertyName} must start with '{StringPrefix}'");
        }
        public static IRuleBuilderOptions<T, string> MaximumLengthWhenEncoded<T>(this IRuleBuilder<T, string> ruleBuilder, int length, Encoder encoder)
        {
            return ruleBuilder.Must((rootObject, property, context) =>
            {
                context.MessageFormatter.AppendArgument("length", length.ToString());
                // The limit applies to the length of the encoded result, so a value within length
                // characters can still fail if encoding makes it longer.
                return encoder.Encode(property).Length <= length;
            }).WithMessage("{PropertyName} ({PropertyValue}) would exceed maximum length of {length}");
        }



        /// <summary>
        /// Defines a 'must' validator on the current rule builder, where the condition returns what characters are not allowed.
        /// Only applies to the current rule builder with the specified condition.
        /// The current validator will be fail when it matches a condition.
        /// </summary>
        public static IRuleBuilderOptions<T, string> MustNotContainMatches<T>(this IRuleBuilder<T, string> ruleBuilder, Regex pattern)
        {
            return ruleBuilder.Must((rootObject, property, context) =>
                {
                    if (property == null)
                    {
                        return true; 
                    }
                    // Trimming first means that leading or trailing whitespace cannot produce a
                    // match: pattern \s passes " a ".
                    var matches = pattern.Matches(property.Trim()); 
                    if (matches.Count == 0) { return true; }

                    // For pattern [<>] and value "a<b<c", the two '<' matches are quoted and then
                    // collapsed by Distinct, so the message reads "must not contain '<'".
                    context.MessageFormatter.AppendArgument("Matches", string.Join(", ", matches.Cast<Match>().ToList().Select(p => $"'{p.Value}'").Distinct().ToArray()));
                    return false; 
                })
                .WithMessage("{PropertyName} must not contain {Matches}");
        }


        public static IRuleBuilderOptions<T, string> IsNotNullOrWhiteSpace<T>(this IRuleBuilder<T, string> ruleBuilder)
        {
            return ruleBuilder.Must((property, propertyValue, context) =>
            {
                // The message names no property, unlike the other rules here.
                return !string.IsNullOrWhiteSpace(propertyValue);
            }).WithMessage("Value must not be null or whitespace.");
        }


        public static IRuleBuilderOptions<T, string> IsValidHexColorString<T>(this IRuleBuilder<T, string> ruleBuilder)
        {
            return ruleBuilder.Must(IsValidHexColorString).WithMessage("Color must be a valid hex color string");
        }

        /// <summary>
        /// Accepts '#' followed by exactly 3 or 6 hex digits: "#fff" and "#A1B2C3" pass, "fff" and
        /// "#ffff" fail.
        /// </summary>
        private static readonly Regex _hexColorRegex = new Regex("^#([a-fA-F0-9]{6}|[a-fA-F0-9]{3})$", RegexOptions.Compiled);
        private static bool IsValidHexColorString(string hexColor)
        {
            return hexColor != null && _hexColorRegex.IsMatch(hexColor);
        }

    }
}
