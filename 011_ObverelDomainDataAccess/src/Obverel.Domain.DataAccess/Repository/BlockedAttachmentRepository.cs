/*
 * Stores blocked attachments in IemBlockedAttachments. Search, Get, GetById and Delete all start
 * from GetBaseQueryWithFilters, which adds one filter helper per filterable column to a SqlKata
 * query; the query is compiled through the base class and run with Dapper. Search also adds paging
 * and reads rows into a private subclass carrying the total count before mapping them back.
 */
using System.Data;
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Attachments;
using Obverel.Domain.Models.Filters.FieldFilters;
using Microsoft.Extensions.Logging;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository;

public class BlockedAttachmentRepository : DapperRepository, IBlockedAttachmentRepository
{
	public BlockedAttachmentRepository(IDbConnection connection, ILogger<BlockedAttachmentRepository> logger) : base(connection, logger)
	{
	}

	public async Task<Paged<BlockedAttachment>> Search(BlockedAttachmentsFilter filter)
	{
		// Rows come back as PagedBlockedAttachment so each carries TotalItems for the paged
		// result, then MapBlockedAttachment converts them.
		var query = GetBaseQueryWithFilters(filter).AddPaging(filter);
		var sql = Compile(query);

		return await _connection.QueryPagedResourceAsync<PagedBlockedAttachment, BlockedAttachment>(
			sql,
			MapBlockedAttachment);
	}

	public async Task<IEnumerable<BlockedAttachment>> Get(BlockedAttachmentsFilter filter)
	{
		var query = GetBaseQueryWithFilters(filter);
		var sql = Compile(query);

		return await _connection.QueryAsync<BlockedAttachment>(
			sql.Sql,
			sql.NamedBindings
		);
	}

	public async Task<BlockedAttachment?> GetById(int id)
	{
		// Reuses the shared filter path with a single EqualTo condition on Id.
		var filter = new BlockedAttachmentsFilter
		{
			Id = new()
			{
				Type = IntMatchType.EqualTo,
				Values = [id]
			}
		};

		var query = GetBaseQueryWithFilters(filter);
		var sql = Compile(query);

		// Returns null when no row matches; more than one match throws.
		return await _connection.QuerySingleOrDefaultAsync<BlockedAttachment>(
			sql.Sql,
			sql.NamedBindings
		);
	}

	public async Task<int> Insert(BlockedAttachment attachment)
	{
		// Anonymous property names become column names; returnId asks for the new row's id, which
		// ExecuteScalarAsync reads as the int result.
		var query = new Query("IemBlockedAttachments")
			.AsInsert(new
			{
				attachment.OriginatingMailbox,
				attachment.AttachmentName,
				attachment.AttachmentHash,
				attachment.PhysicalFileName,
                attachment.ModifiedBy

            },
			returnId: true);

		var sql = Compile(query);

		return await _connection.ExecuteScalarAsync<int>(sql.Sql, sql.NamedBindings);
	}

	public async Task Delete(BlockedAttachmentsFilter filter, string? initiatingUserId)
	{
		// The same filters pick the rows to delete; the auditing compile receives the key column
		// Id and the initiating user, which may be null.
		var query = GetBaseQueryWithFilters(filter);

        // This is for delete on rule change, so the objects don't exist in heavy lookup scripts
        var compiled = CompileDeleteForAdminAuditing(query, "Id", initiatingUserId);

		await _connection.ExecuteAsync(compiled.Sql, compiled.NamedBindings);
	}

	private static Query GetBaseQueryWithFilters(BlockedAttachmentsFilter filter)
	{
		// Each helper takes one filter property and the column it applies to; a line added here
		// reaches Search, Get, GetById and Delete at once.
		return new Query("IemBlockedAttachments")
			.DefaultIntFilter(filter.Id, "Id")
			.DefaultStringFilter(filter.AttachmentName, "AttachmentName")
			.DefaultStringFilter(filter.AttachmentHash, "AttachmentHash")
			.DefaultStringFilter(filter.PhysicalFileName, "PhysicalFileName")
			.DefaultBooleanFilter(filter.IsHashOutdated, "IsHashOutdated")
			.DefaultDateFilter(filter.CreatedDate, "CreatedDate")
			.DefaultStringFilter(filter.ModifiedBy, "ModifiedBy");
	}

	private static BlockedAttachment MapBlockedAttachment(PagedBlockedAttachment attachment)
	{
		// Copies the entity fields into a plain BlockedAttachment so callers never receive the
		// paging subclass.
		return new BlockedAttachment
		{
			Id = attachment.Id,
			OriginatingMailbox = attachment.OriginatingMailbox,
			AttachmentHash = attachment.AttachmentHash,
			AttachmentName = attachment.AttachmentName,
			PhysicalFileName = attachment.PhysicalFileName,
			CreatedDate = attachment.CreatedDate,
			ModifiedBy = attachment.ModifiedBy,
			IsHashOutdated = attachment.IsHashOutdated
		};
	}

	private class PagedBlockedAttachment : BlockedAttachment, IPagedSql
	{
		public int TotalItems { get; set; }
	}
}
