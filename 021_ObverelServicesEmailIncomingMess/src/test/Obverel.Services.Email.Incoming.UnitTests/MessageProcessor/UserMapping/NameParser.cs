using Obverel.Domain.DataAccess.Repository.Legacy.Email.Interfaces;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace Obverel.Services.Email.Incoming.Tests.MessageProcessor.UserMapping
{
    public interface INameParser
    {
        (string firstName, string lastName, NameParser.ParseMethod parseMethod) ParseName(string name, string emailAddress);
        
        Task<string> FormatDisplayName(string firstName, string lastName);
    }

    public class NameParser : INameParser
    {
        private readonly IParametersRepository _parametersRepository;

        private static readonly string[] reversingNameDelimiter = new string[] { ", " };
        private static readonly string[] nonReversingNameDelimiter = new string[] { " " };

        public enum ParseMethod
        {
            ParsedName,
            UseEmailAddress,
            UseEmailName
        }

        public NameParser(IParametersRepository parametersRepository)
        {
            _parametersRepository = parametersRepository;
        }

        public (string firstName, string lastName, ParseMethod parseMethod) ParseName(string name, string emailAddress)
        {
            if (string.IsNullOrEmpty(name?.Trim()))
            {
                return (emailAddress, emailAddress, ParseMethod.UseEmailAddress);
            } else
            {
                // Next look for commas, which should indicate a reversed name:
                if (name.Contains(", "))
                {
                    string[] splitName = name.Split(reversingNameDelimiter, StringSplitOptions.None);

                    // If the split returns more than two elements, won't know how to handle it
                    if (splitName.Length == 2)
                    {
                        string firstName = splitName[1];
                        string lastName = splitName[0];

                        return (firstName, lastName, ParseMethod.ParsedName);
                    }
                // Finally, fall back to non-reversing identifier (only white space):
                } else if (name.Contains(" "))
                {
                    string[] splitName = name.Split(nonReversingNameDelimiter, StringSplitOptions.None);

                    // If the split returns more than two elements, won't know how to handle it
                    if (splitName.Length == 2)
                    {
                        string firstName = splitName[0];
                        string lastName = splitName[1];

                        return (firstName, lastName, ParseMethod.ParsedName);
                    }
                }

                // If none of our assumptions applies, assume the first and last names are both the same
                // as the email name.  This should be safe because we will have taken the name part of the
                // email address as this parameter already.
                return (name, name, ParseMethod.UseEmailName);
            }
        }

        public async Task<string> FormatDisplayName(string firstName, string lastName)
        {
            switch (await _parametersRepository.GetDisplayNameFormat())
            {
                case "Last, First Initial.":
                    return $"{lastName}, {firstName[..1]}.";
                case "First Last":
                    return $"{firstName} {lastName}";
                case "First Initial. Last":
                    return $"{firstName[..1]}. {lastName}";
                default:
                    return $"{lastName}, {firstName}";
            }
        }
    }
}
