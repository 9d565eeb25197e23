/*
 * Parses text into an enum value. It first tries the member name or numeric text, ignoring case,
 * and then compares the text with each public member's Description attribute.
 */
using System.ComponentModel;
using System.Reflection;

namespace Obverel.Domain.Common.Utilities
{
	public class EnumWithDescriptionParser<TEnumType> where TEnumType : struct, IConvertible
	{
		public static bool TryParse(string value, out TEnumType result)
		{
			// Null, empty or whitespace input fails and yields the default value.
			if (string.IsNullOrWhiteSpace(value))
			{
				result = default(TEnumType);
				return false;
			}

			if (Enum.TryParse(value, true, out result))
			{
				return true;
			}

			var enumType = typeof(TEnumType);

			// Only the first DescriptionAttribute of each member is compared, ordinally and
			// ignoring case, and the first member that matches wins.
			foreach (var enumField in enumType.GetFields(BindingFlags.Static | BindingFlags.Public))
			{
				var descriptionAttributes = (DescriptionAttribute[]) enumField.GetCustomAttributes(typeof(DescriptionAttribute), false);

				if (descriptionAttributes.Length > 0 && string.Equals(descriptionAttributes[0].Description, value, StringComparison.OrdinalIgnoreCase))
				{
					result = (TEnumType) enumField.GetValue(null);
					return true;
				}
			}

			result = default(TEnumType);
			return false;
		}
	}
}
