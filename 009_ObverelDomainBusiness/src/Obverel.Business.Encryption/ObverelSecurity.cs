/*
 * Encodes passwords with a reversible digit scheme and decodes them again. Encryption turns each
 * character's ASCII code into exactly three digits, by prefixing "7" to two-digit codes or "58" to
 * one-digit codes and then adding 87. The result is those triplets joined in the original
 * character order. Decryption splits the digits into triplets and undoes each step in reverse. Any
 * input that contains letters, or that cannot be parsed, is passed back unchanged.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Text.RegularExpressions;

namespace Obverel.Domain.Business.Encryption
{
    public class ObverelSecurity
    {
        /// <summary>
        /// The encoder returns this for an empty or whitespace-only password, and the decoder maps
        /// it back to an empty string. It contains letters, so it can never match real encoder
        /// output, which is digits only.
        /// </summary>
        private const string _nullOrEmptyPlainTextPasswordReplacementString = "3424234234sr1";

        private static readonly Regex _isPlainTextPassword = new Regex("[A-Z]", RegexOptions.Compiled | RegexOptions.IgnoreCase); // Only plain text passwords contain letters

        /// <summary>
        /// Encrypts a given plain text password using the Obverel legacy password algorithm
        /// </summary>        
        /// <returns>Encrypted password string, or a fixed replacement string for an empty password</returns>
        public static string EncryptPlainTextObverelPassword(string plainTextPassword)
        {
            // Only this check uses the trimmed value; a non-blank password is encoded with its
            // surrounding spaces intact.
            if (string.IsNullOrEmpty(plainTextPassword.Trim()))
            {
                return _nullOrEmptyPlainTextPasswordReplacementString;
            }

            string encryptedPassword = string.Empty;
            string currentChar = string.Empty;
            string currentDecryptedNumber = string.Empty;
            // The three reversals (the whole input here, each digit group, then the whole result)
            // cancel out. For "ab", the groups for "b" then "a" are "588" and "488", joined as
            // "588488" and reversed to "884885", the codes for "a" then "b".
            string reversedPlainTextPassword = string.Join(string.Empty, plainTextPassword.Reverse());

            for (int i = 0; i < reversedPlainTextPassword.Length; i++)
            {
                currentChar = reversedPlainTextPassword.Substring(i, 1);
                // Encoding.ASCII maps characters outside ASCII to '?' (63), so every code is 0-127
                // and has at most three digits.
                currentDecryptedNumber = System.Text.Encoding.ASCII.GetBytes(currentChar)[0].ToString();

                // Padding makes every code three digits before 87 is added. For example 'a' is 97,
                // becomes 797 and then 884; 'd' is 100, stays as is and becomes 187; a code of 5
                // becomes 585 and then 672. The resulting ranges 667-676, 797-886 and 187-214
                // never overlap.
                if (currentDecryptedNumber.Length == 2)
                {
                    currentDecryptedNumber = "7" + currentDecryptedNumber;
                }
                else if (currentDecryptedNumber.Length < 2)
                {
                    currentDecryptedNumber = "58" + currentDecryptedNumber;
                }

                currentDecryptedNumber = (int.Parse(currentDecryptedNumber) + 87).ToString();
                currentDecryptedNumber = string.Join(string.Empty, currentDecryptedNumber.Reverse());
                encryptedPassword += currentDecryptedNumber;
            }

            return string.Join(string.Empty, encryptedPassword.Reverse());
        }

        /// <summary>
        /// Decrypts a previously encrypted password using the "Obverel" legacy password algorithm
        /// </summary>        
        /// <returns>Decrypted password string, an Empty String for an empty password, or the given value if it cannot be decrypted</returns>
        public static string DecryptObverelPassword(string encryptedPassword)
        {
            try
            {
                string decryptedPassword = string.Empty;
                // The trimmed value is assigned back, so the catch block returns it trimmed; for
                // null input Trim throws and the catch returns null.
                encryptedPassword = encryptedPassword.Trim();

                // Both the replacement string and "202195" are treated as an empty password.
                if (string.IsNullOrEmpty(encryptedPassword)
                    || encryptedPassword == _nullOrEmptyPlainTextPasswordReplacementString
                    || encryptedPassword == "202195")
                {
                    return string.Empty;
                }

                // Only plain text passwords contain letters
                if (_isPlainTextPassword.IsMatch(encryptedPassword))
                {
                    return encryptedPassword;
                }

                string reversedEncryptedPassword = string.Join(string.Empty, encryptedPassword.Reverse());

                // Each triplet is one character, so a digit count that is not a multiple of three
                // makes Substring throw, and the input comes back through the catch.
                for (int i = 0; i < reversedEncryptedPassword.Length; i += 3)
                {
                    string currentChar = reversedEncryptedPassword.Substring(i, 3);
                    currentChar = string.Join(string.Empty, currentChar.Reverse());
                    currentChar = (int.Parse(currentChar) - 87).ToString();

                    // The "7" test must come first. 884 - 87 = 797 gives "97", which is 'a'; 672 -
                    // 87 = 585 gives "5"; 187 - 87 = 100 matches neither prefix and is used as is.
                    if (currentChar.Substring(0, 1) == "7")
                    {
                        currentChar = currentChar.Substring(1, 2);
                    }
                    else if (currentChar.Substring(0, 2) == "58")
                    {
                        currentChar = currentChar.Substring(2, 1);
                    }

                    // A value that does not fit a char, such as -87 from the triplet "000", makes
                    // Convert.ToChar throw and ends in the catch.
                    char currentPasswordCharacter = Convert.ToChar(int.Parse(currentChar));
                    decryptedPassword += currentPasswordCharacter;
                }

                // Triplets were read back to front, so the characters were collected in reverse
                // and are flipped here.
                return string.Join(string.Empty, decryptedPassword.Reverse());
            }
            catch (Exception)
            {
                return encryptedPassword; // If the password fails decryption, the plaintext version is returned
            }
        }
    }
}
