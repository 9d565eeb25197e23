/*
 * Applies a list UDF option filter to a query aliased ulo, matching Id, DisplayOrder and a value
 * column whose name the caller supplies, so one filter serves whichever value column is named.
 */
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.Models.UserDefinedFields;
using SqlKata;

namespace Obverel.Domain.DataAccess.QueryBuilder
{
	internal static class ListUdfOptionFilterExtensions
	{
		public static Query AddFilters(this Query queryDefinition, ListUdfOptionFilter filter, string valueFieldName)
		{
			return queryDefinition
				.DefaultIntFilter(filter.Id, "ulo.Id")
				.DefaultStringFilter(filter.Value, $"ulo.{valueFieldName}")
				.DefaultFloatFilter(filter.DisplayOrder, "ulo.DisplayOrder");
		}
	}
}
