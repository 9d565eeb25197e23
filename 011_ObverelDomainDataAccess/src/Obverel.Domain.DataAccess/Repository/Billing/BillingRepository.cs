/*
 * Reads an issue's billing line items and invoice count through stored procedures, looks up a
 * product or service by ID, and switches a product or service between active and inactive. The
 * table stores an Inactive flag rather than an active one, so SetActiveStatus writes the negation
 * of isActive and converts the stored bit back when reading it.
 */
using System.Data;
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Models.Billing;
using Obverel.Domain.DataAccess.Repository.Billing.interfaces;
using Obverel.Domain.DataAccess.Repository.Common.Interfaces;
using Microsoft.Extensions.Logging;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.Billing;

public class BillingRepository : DapperRepository, IBillingRepository, IActivatable
{
    public BillingRepository(IDbConnection connection, ILogger<BillingRepository> logger)
        : base(connection, logger)
    {
    }

    public async Task<IEnumerable<BillingLineItem>> GetLineItemsForIssue(int issueNbr)
    {
        return await _connection.QueryAsync<BillingLineItem>(
            "sp_bill_LineItem_Sel",
            new { IssueNbr = issueNbr },
            commandType: CommandType.StoredProcedure
        );
    }

    public async Task<int> GetInvoiceCountForIssue(int issueNbr)
    {
        // ExecuteScalarAsync takes the first column of the first row the procedure returns as the
        // count.
        return await _connection.ExecuteScalarAsync<int>(
            "sp_bill_CountInvoices",
            new { IssueNbr = issueNbr },
            commandType: CommandType.StoredProcedure
        );
    }

    public async Task<BillingProductService?> GetProductServiceById(int productId)
    {
        // ShortName is aliased to Name so it binds to the model's Name property.
        return await QueryFirstOrDefaultAsync<BillingProductService>(
            "SELECT ProductServiceId AS [Id], ShortName as Name FROM bill_ProductsServices WHERE ProductServiceId = @ProductServiceId",
            new { ProductServiceId = productId },
            commandType: CommandType.Text);
    }
    
    
    public async Task<bool> SetActiveStatus(int id, bool isActive, string initiatingUserId)
    {
        //Update status
        var updateQuery = new Query("bill_ProductsServices")
            .AsUpdate(new
            {
                Inactive = !isActive
            })
            .Where("ProductServiceID", id);
        var updateCompiledQuery = Compile(updateQuery);

        await _connection.ExecuteAsync(
            updateCompiledQuery.Sql, 
            updateCompiledQuery.NamedBindings);
        
        //get the inverse of the current status to be returned.
        var selectQuery = new Query("bill_ProductsServices")
            .SelectRaw("1 ^ Inactive")
            .Where("ProductServiceID", id);
        // 1 ^ Inactive flips the bit: Inactive 1 reads as 0 (false) and Inactive 0 reads as 1
        // (true). A missing id returns no row and so reports false.
        var selectCompiledQuery = Compile(selectQuery);
        
        return await _connection.ExecuteScalarAsync<bool>(
            selectCompiledQuery.Sql,
            selectCompiledQuery.NamedBindings);
    }
}
