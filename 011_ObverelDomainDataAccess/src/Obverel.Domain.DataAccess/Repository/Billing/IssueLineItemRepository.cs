/*
 * Searches line items across issues with an advanced filter and paging, returning view models that
 * carry product/service and created-by/modified-by references. SearchAsync starts from BaseQuery's
 * joined select, hands AddFilters to AddAdvancedFilter as the per-group callback, adds paging,
 * compiles the query and runs it. Each row is mapped through Transform. PagedViewIssueLineItem
 * exists so each row can also bind the total count.
 */
using System.Data;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Billing;
using Obverel.Domain.DataAccess.Repository.Common;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Billing;
using Obverel.Domain.Models.User;
using Microsoft.Extensions.Logging;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.Billing;

public class IssueLineItemRepository : DapperRepository, IIssueLineItemRepository
{
	public IssueLineItemRepository(
		IDbConnection connection,
		ILogger<IssueLineItemRepository> logger) : base (connection, logger)
	{
	}

	public async Task<Paged<ViewIssueLineItem>> SearchAsync(IssueLineItemRootFilter filter, CancellationToken cancellationToken = default)
	{
		// AddFilters is passed as a delegate rather than called here, so AddAdvancedFilter decides
		// when and on which filter groups it runs.
		var query = BaseQuery()
			.AddAdvancedFilter(filter.Filter, AddFilters)
			.AddPaging(filter);

		var compiled = base.Compile(query);

		return await _connection
			.QueryPagedResourceAsync<PagedViewIssueLineItem, ViewIssueLineItem>(compiled, Transform, cancellationToken);
	}

	private static Query BaseQuery()
	{
		// LineItemId and AdjRate are aliased to the model's Id and AdjustedRate, and the brace
		// form expands to several bli columns. The aliases bps, CBU and MBU chosen here are the
		// ones AddFilters filters on, so renaming one side breaks the other.
		return new Query("Bill_LineItems AS bli")
			.Select("bli.LineItemId as Id", "bli.AdjRate AS AdjustedRate", "bli.{IssueNbr,Quantity,Status,Comment,LineItemDate, CreatedDate, ModifiedDate}")
			.ReferencedEntityJoin("Bill_ProductsServices", "bps", "ProductServiceId", "bli", "ProductServiceID")
			.ReferencedEntitySelect("bps", "ShortName", "ProductServiceId", "ProductService")
			.JoinUser("CBU", "bli", "CreatedBy", "CreatedByUser")
			.JoinUser("MBU", "bli", "ModifiedBy", "ModifiedByUser");
	}
	private Query AddFilters(Query query, IssueLineItemFilter filter)
	{
		// The same IsOr value goes to every filter call below, so all conditions from one filter
		// object share one combining setting.
		bool orValues = filter.IsOr;
		query
			.DefaultIntFilter(filter.Id, "bli.LineItemId", orValues)
			.DefaultIntFilter(filter.IssueNbr, "IssueNbr", orValues)
			.AddReferencedEntityIntFilter(filter.ProductService, "bps", "ShortName", LegacyEncoding.StringAsDoubledApostropheHtml.Encode, orValues)
			.DefaultIntFilter(filter.Quantity, "Quantity", orValues)
			.DefaultEnumFilter(filter.Status, "Status", orValues)
			.DefaultStringFilter(filter.Comment, "Comment", orValues)
			.DefaultDateFilter(filter.LineItemDate, "LineItemDate", orValues)
			.DefaultFloatFilter(filter.AdjustedRate, "bli.AdjRate", orValues)
			.AddReferencedEntityStringFilter(filter.CreatedBy, "bli.CreatedBy", "CBU.UserNbr", "CBU.DisplayName", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode,
				orValues)
			.DefaultDateFilter(filter.CreatedDate, "CreatedDate", orValues)
			.AddReferencedEntityStringFilter(filter.ModifiedBy, "bli.ModifiedBy", "MBU.UserNbr", "MBU.DisplayName",
				LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode, orValues)
			.DefaultDateFilter(filter.ModifiedDate, "ModifiedDate", orValues);
		return query;
	}
	/// <summary>
	/// Adds TotalItems so the paged query's count column binds onto each row.
	/// </summary>
	private class PagedViewIssueLineItem : ViewIssueLineItem, IPagedSql
	{
		public int TotalItems { get; set; }
	}

	private ViewIssueLineItem? Transform(PagedViewIssueLineItem item)
	{
		// A null row or one with Id 0 maps to null. Any other row has its listed fields copied
		// into a new ViewIssueLineItem, so the result never carries TotalItems.
		if (item == null || item.Id == 0)
		{
			return null;
		}
		var result = new ViewIssueLineItem
		{
			Id = item.Id,
			IssueNbr = item.IssueNbr,
			ProductService = item.ProductService,
			Quantity = item.Quantity,
			Status = item.Status,
			Comment = item.Comment,
			LineItemDate = item.LineItemDate,
			AdjustedRate = item.AdjustedRate,
			CreatedBy = item.CreatedBy,
			CreatedDate = item.CreatedDate,
			ModifiedBy = item.ModifiedBy,
			ModifiedDate = item.ModifiedDate
		};
		return result;
	}
}
