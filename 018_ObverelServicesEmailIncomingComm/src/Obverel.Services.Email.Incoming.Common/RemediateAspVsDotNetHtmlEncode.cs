using System;
using System.Globalization;
using System.IO;

namespace Obverel.Services.Email.Incoming.Common
{
  public static class RemediateAspVsDotNetHtmlEncode
  {
    /// <summary>
    /// ASP-vs-.net Encoding Difference #2.
    ///
    /// This set of methods is used by our email service to encode special characters as Unicode entities
    /// so that unrecognized characters are rendered properly.
    /// </summary>
    public static string ConvertAdditionalCharactersToHtmlUnicodeEntitiesDoneByAspButNotDotNet(string partiallyHtmlEncodedValue)
    {
      return ConvertCodeUnitsOver255AndSurrogatePairsToHtmlUnicodeEntities(partiallyHtmlEncodedValue);
    }

    /// <summary>
    /// Writes chars 160–255, every char over 255 and each valid surrogate pair as decimal entities
    /// "&amp;#N;"; all other chars are copied unchanged. For example, U+1F600 becomes
    /// "&amp;#128512;".
    /// </summary>
    private static string ConvertCodeUnitsOver255AndSurrogatePairsToHtmlUnicodeEntities(string partiallyHtmlEncodedValue)
    {
      if (string.IsNullOrEmpty(partiallyHtmlEncodedValue))
      {
        return partiallyHtmlEncodedValue;
      }

      var valueAsArray = partiallyHtmlEncodedValue.ToCharArray();
      // Chars 160–255 alone do not trigger encoding. If nothing is over 255, the input is returned
      // as is, so "é" stays "é", but "é€" becomes "&#233;&#8364;".
      if (indexOfCodepointOver255(valueAsArray, 0) == -1)
      {
        // Nothing is > 255, we don't have to do anything.
        return partiallyHtmlEncodedValue;
      }

      // At this point we know we have to look through the array and encode it.
      using (var sw = new StringWriter(CultureInfo.InvariantCulture))
      {
        int maxIndex = valueAsArray.Length - 1;
        for (int i = 0; i <= maxIndex; i++)
        {
          char thisChar = valueAsArray[i];
          int unicodeScalarValueAsInt = -1;
          // Surrogates are all over 255, so they must be tested before the general >= 256 branch.
          // Otherwise each half of a pair would be encoded separately.
          if (thisChar >= 160 && thisChar < 256)
          {
            unicodeScalarValueAsInt = (int)thisChar;
          }
          else if (char.IsSurrogate(thisChar))
          {
            // Convert each surrogate entity pair in the input to a single Unicode scalar value.
            // https://github.com/dotnet/corefx/blob/c8b09090db5b1ec64515d55ecccd466f1a7fd32f/src/System.Private.CoreLib/shared/System/Text/UTF32Encoding.cs#L406
            // https://en.wikipedia.org/wiki/UTF-16#Derivation_of_surrogate_pair_code_points
            int unicodeScalarValue = RemediateAspVsDotNetHtmlEncode.GetNextUnicodeScalarValueFromUtf16Surrogate(valueAsArray, ref i, maxIndex);

            // A value below U+10000 here is the replacement character for an invalid surrogate,
            // which is written as a character rather than as an entity.
            // https://en.wikipedia.org/wiki/UTF-16#Single_code_unit_representation
            if (unicodeScalarValue >= 0x10000)
            {
              unicodeScalarValueAsInt = unicodeScalarValue;
            }
            else
            {
              // An invalid surrogate is replaced by U+FFFD and written as the character itself.
              thisChar = (char)unicodeScalarValue;
            }
          }
          else if (thisChar >= 256)
          {
            unicodeScalarValueAsInt = (int)thisChar;
          }

          // Is this a scalar for a character that needs encoding?
          if (unicodeScalarValueAsInt >= 0)
          {
            sw.Write("&#");
            sw.Write(unicodeScalarValueAsInt.ToString(NumberFormatInfo.InvariantInfo));
            sw.Write(';');
          }
          else
          {
            sw.Write(thisChar);
          }
        }

        return sw.ToString();
      }
    }

    /// <summary>
    /// Given a char[] representing a UTF-16 string, pulls the next Unicode scalar value and advances
    /// the <see langword="ref"/> pointer by one character if it's a two-char surrogate pair. If the next scalar
    /// is invalid, returns U+FFFD.
    /// </summary>
    /// <param name="valueAsArray">The input <see cref="char"/> array.</param>
    /// <param name="index">The <see langword="ref"/> pointer to the current index.</param>
    /// <param name="maxIndex">The maximum index this pointer is allowed to advance to.</param>
    /// <returns>The Unicode scalar value at this location in the UTF-16 string.</returns>
    private static int GetNextUnicodeScalarValueFromUtf16Surrogate(char[] valueAsArray, ref int index, int maxIndex)
    {
      // index equal to maxIndex means the surrogate is the last char, so it has no partner.
      if (index >= maxIndex)
      {
        // There aren't enough chars following the high surrogate to have a full surrogate pair.
        return 0xFFFD;
      }

      char next = valueAsArray[index + 1];
      var thisChar = valueAsArray[index];
      // This also rejects a lone low surrogate, because the first char must be a high surrogate.
      if (!char.IsSurrogatePair(thisChar, next))
      {
        // Not a valid surrogate pair.
        return 0xFFFD;
      }

      // We have a high surrogate followed by a low surrogate. Convert to a scalar.
      // https://github.com/dotnet/corefx/blob/c8b09090db5b1ec64515d55ecccd466f1a7fd32f/src/System.Private.CoreLib/shared/System/Text/UTF32Encoding.cs#L417
      // https://en.wikipedia.org/wiki/UTF-16#Example_UTF-16_encoding_procedure
      index++; // consume the low surrogate
      // Worked example: D83D DE00 gives (0x3D << 10) + 0x200 + 0x10000 = 0x1F600.
      return ((thisChar - 0xD800) << 10) + (next - 0xDC00) + 0x10000;
    }

    /// <summary>
    /// Returns the first index at or after startingPos whose char is over 255, or -1 if there is
    /// none.
    /// </summary>
    private static int indexOfCodepointOver255(char[] array, int startingPos)
    {
      for (int i = array.Length, j = startingPos; j < i; j++)
      {
        if (array[j] > 255)
        {
          return j;
        }
      }
      return -1;
    }
  }
}
