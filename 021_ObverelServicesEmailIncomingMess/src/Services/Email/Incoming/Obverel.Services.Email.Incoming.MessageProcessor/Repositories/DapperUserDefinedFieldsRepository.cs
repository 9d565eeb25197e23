/*
 * Reads user-defined field metadata from the UDFields table with Dapper. It returns either the ids
 * of the private fields, or every field's id, type and privacy flag as UdfDefinition objects.
 */
using Dapper;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Obverel.Services.Email.Common.ExtensionMethods;
using Obverel.Services.Email.Incoming.Common;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;
using Microsoft.Extensions.Logging;

namespace Obverel.Services.Email.Incoming.MessageProcessor.Repositories {
  public class DapperUserDefinedFieldsRepository : DapperBase, IUserDefinedFieldRepository {
    public DapperUserDefinedFieldsRepository(IDbConnection connection, ILogger<DapperUserDefinedFieldsRepository> logger) 
      : base(connection, logger) { }

    /// <summary>
    /// Selects only rows with [Private] = 1; the brackets quote the column name.
    /// </summary>
    private const string sqlToGetPrivateUdfIds = "SELECT UDFieldsID FROM UDFields WHERE [Private] = 1";
    public async Task<IEnumerable<int>> GetPrivateUdfs() {
      Logger.LogEntry();
      IEnumerable<int> result = await PerformActionOnOpenConnection((connection) => connection.QueryAsync<int>(sqlToGetPrivateUdfIds));
      Logger.LogOutgoingValues(new { result });
      Logger.LogExit();
      return result;
    }

    public async Task<IEnumerable<UdfDefinition>> GetAllUdfs() {
      Logger.LogEntry();
      // The column aliases line up with UdfDefinition's properties, and the integer UDFKeyID is
      // converted to UDFType, so 4 becomes Date.
      IEnumerable<UdfDefinition> result = await _connection.QueryAsync<UdfDefinition>(@"SELECT UDFieldsID AS ID, UDFKeyID AS Type, Private AS IsPrivate FROM UDFields");
      Logger.LogExit();
      return result;
    }
  }

  public class UdfDefinition {
    /// <summary>
    /// The values start at 1 and must equal the UDFKeyID numbers stored in UDFields for the
    /// conversion to land on the right member.
    /// </summary>
    public enum UDFType {
      Text = 1,
      LargeText = 2,
      List = 3,
      Date = 4,
      Decimal = 5,
      Number = 6,
      YesNo = 7,
      HyperLink = 8,
      AssociatedIssue = 9,
      MultiSelect = 10,
    };

    public int Id { get; set; }
    public bool IsPrivate { get; set; }
    public UDFType Type { get; set; }
  }
}
