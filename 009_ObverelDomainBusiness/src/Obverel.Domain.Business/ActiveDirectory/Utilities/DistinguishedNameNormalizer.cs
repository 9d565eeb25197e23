using System.Text;

namespace Obverel.Domain.Business.ActiveDirectory.Utilities
{
    /// <summary>
    /// Escapes the characters of a distinguished name that an LDAP (ADSI) path or search filter
    /// would otherwise read as syntax: '/' separates the parts of an ADSI path, and '(', ')', '*'
    /// delimit or widen an LDAP filter.
    /// </summary>
    public static class DistinguishedNameNormalizer
    {
        private const string _specialCharacters = "/()*";

        public static string EscapeSpecialCharactersInDistinguishedName(string distinguishedName) =>
            Escape(distinguishedName, skipAlreadyEscaped: false);

        public static string EscapeSpecialCharactersInDistinguishedNameIfNotAlreadyEscaped(string distinguishedName) =>
            Escape(distinguishedName, skipAlreadyEscaped: true);

        private static string Escape(string distinguishedName, bool skipAlreadyEscaped)
        {
            if (string.IsNullOrEmpty(distinguishedName))
            {
                return distinguishedName;
            }

            var escaped = new StringBuilder(distinguishedName.Length + 8);
            for (var i = 0; i < distinguishedName.Length; i++)
            {
                var character = distinguishedName[i];
                var isAlreadyEscaped = i > 0 && distinguishedName[i - 1] == '\\';
                if (_specialCharacters.IndexOf(character) >= 0 && !(skipAlreadyEscaped && isAlreadyEscaped))
                {
                    escaped.Append('\\');
                }

                escaped.Append(character);
            }

            return escaped.ToString();
        }
    }
}
