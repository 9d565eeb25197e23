using System.Text.RegularExpressions;

namespace Obverel.Domain.Business.ActiveDirectory.Utilities
{
    /// <summary>
    /// Turns a distinguished name escaped by <see cref="DistinguishedNameNormalizer"/> back into the form shown to users.
    /// </summary>
    public static class DistinguishedNameDenormalizer
    {
        private static readonly Regex _escapedSpecialCharacter = new(@"\\([/()*])", RegexOptions.Compiled);

        public static string UnescapeSpecialCharactersInDistinguishedName(string distinguishedName) =>
            string.IsNullOrEmpty(distinguishedName) ? distinguishedName : _escapedSpecialCharacter.Replace(distinguishedName, "$1");
    }
}
