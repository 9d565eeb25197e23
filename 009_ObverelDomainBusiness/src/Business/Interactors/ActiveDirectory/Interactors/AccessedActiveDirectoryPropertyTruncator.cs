/*
 * Truncates string values read from Active Directory to the maximum length declared by
 * StringLength attributes on the matching UserSpecification properties. Static setup runs in two
 * steps: lambda expressions map property names to directory attribute enums, then reflection reads
 * each mapped property's attribute into an enum-to-length table. An enum with no entry in that
 * table falls back to the limit of the user-defined text field. Distinguished name and manager
 * values are never cut.
 */
using Obverel.Domain.Business.ActiveDirectory.Models;
using Obverel.Domain.Models.User;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Obverel.Domain.Common.Reflection;

namespace Obverel.Domain.Business.ActiveDirectory.Interactors
{
	public static class AccessedActiveDirectoryPropertyTruncator
	{
		#region Fields
		private static readonly IReadOnlyCollection<AccessedActiveDirectoryProperties.Text> _propertiesToSkip = new List<AccessedActiveDirectoryProperties.Text> { AccessedActiveDirectoryProperties.Text.DistinguishedName, AccessedActiveDirectoryProperties.Text.Manager };
		/// <summary>
		/// Keys come from member names taken from the lambdas, so renaming a property keeps the map
		/// in step. Lookups ignore case.
		/// </summary>
		private static readonly IReadOnlyDictionary<string, AccessedActiveDirectoryProperties.Text> _propertyNameToTextMapping = new Dictionary<string, AccessedActiveDirectoryProperties.Text>(StringComparer.InvariantCultureIgnoreCase)
		{
			{GetPropertyName(x => x.UserId), AccessedActiveDirectoryProperties.Text.SamAccountName},
			{GetPropertyName(x => x.TelephoneNumber), AccessedActiveDirectoryProperties.Text.TelephoneNumber},
			{GetPropertyName(x => x.Country), AccessedActiveDirectoryProperties.Text.C},
			{GetPropertyName(x => x.FirstName), AccessedActiveDirectoryProperties.Text.GivenName},
			{GetPropertyName(x => x.LastName), AccessedActiveDirectoryProperties.Text.Sn},
			{GetPropertyName(x => x.City), AccessedActiveDirectoryProperties.Text.L},
			{GetPropertyName(x => x.EmailAddress), AccessedActiveDirectoryProperties.Text.Mail},
			{GetPropertyName(x => x.ZipCode), AccessedActiveDirectoryProperties.Text.PostalCode},
			{GetPropertyName(x => x.Address1), AccessedActiveDirectoryProperties.Text.StreetAddress},
			{GetPropertyName(x => x.UserDefinedTextTypeField1), AccessedActiveDirectoryProperties.Text.ExtensionAttribute1},
			{GetPropertyName(x => x.LocationId), AccessedActiveDirectoryProperties.Text.PhysicalDeliveryOfficeName},
		};
		/// <summary>
		/// Static field initializers run in textual order, and GetAttributeDictionary reads the
		/// name map. The name map must therefore stay declared above this field.
		/// </summary>
		private static readonly IReadOnlyDictionary<AccessedActiveDirectoryProperties.Text, int> _propertyMaxLengthDictionary = GetAttributeDictionary();
		#endregion

		#region Private Methods
		private static string GetPropertyName(Expression<Func<UserSpecification, object>> expression)
		{
			return StaticReflection.GetMemberName(expression);
		}

		private static IReadOnlyDictionary<AccessedActiveDirectoryProperties.Text, int> GetAttributeDictionary()
		{
			// Mapped properties without a StringLength attribute are dropped, so their enums take
			// the fallback limit in GetMaxLengthForPropertyEnum.
			return typeof(UserSpecification).GetProperties().Where(propInfo => _propertyNameToTextMapping.ContainsKey(propInfo.Name))
				.Select(p => new PropertyAttributeInfo(p))
				.Where(propInfo => propInfo.StringLengthAttribute != null)
				.ToDictionary(propInfo => _propertyNameToTextMapping[propInfo.Name], propInfo => propInfo.StringLengthAttribute.MaximumLength);
		}

		private static int GetMaxLengthForPropertyEnum(AccessedActiveDirectoryProperties.Text propertyType)
		{
			// For example, if UserDefinedTextTypeField1 declared StringLength(100), an enum such
			// as Manager with no entry here would get 100.
			return _propertyMaxLengthDictionary.TryGetValue(propertyType, out var maxLength) ? maxLength : GetUserDefinedFieldMaxLength();
		}

		private static int GetUserDefinedFieldMaxLength()
		{
			// Throws KeyNotFoundException if UserDefinedTextTypeField1 has no StringLength
			// attribute.
			return _propertyMaxLengthDictionary[AccessedActiveDirectoryProperties.Text.ExtensionAttribute1];
		}

		public static string TruncateOfType(this string propertyValue, AccessedActiveDirectoryProperties.Text propertyType)
		{
			// The limit is looked up before the skip and null checks, so even skipped types need
			// the fallback lookup to succeed.
			var maxLength = GetMaxLengthForPropertyEnum(propertyType);
			// A null value comes back unchanged. A 60-character value with a limit of 50 returns
			// its first 50 characters.
			return _propertiesToSkip.Contains(propertyType) || propertyValue == null || propertyValue.Length <= maxLength
				? propertyValue
				: propertyValue.Substring(0, maxLength);
		}
		#endregion

		#region Private Classes
		private class PropertyAttributeInfo
		{
			public PropertyAttributeInfo(MemberInfo propInfo)
			{
				Name = propInfo.Name;
				// Null when the member has no StringLength attribute; the outer query uses that
				// null to drop the member.
				StringLengthAttribute = propInfo.GetCustomAttributes<StringLengthAttribute>().SingleOrDefault();
			}

			public string Name { get; private set; }
			public StringLengthAttribute StringLengthAttribute { get; private set; }
		}
		#endregion
	}
}
