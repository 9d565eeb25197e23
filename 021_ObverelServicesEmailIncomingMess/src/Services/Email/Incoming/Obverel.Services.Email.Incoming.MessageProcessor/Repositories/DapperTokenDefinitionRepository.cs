/*
 * Loads the active token definitions with Dapper and turns each row's Action text into a
 * TokenAction plus an optional UDF id. Rows come back as TokenDefinitionRecord, bound through its
 * constructor. MapTokenDefinitionRecordToTokenDefinition then runs both parsers on the same Action
 * string.
 */
using Dapper;
using Obverel.Services.Email.Common.ExtensionMethods;
using Obverel.Services.Email.Incoming.Common;
using Obverel.Services.Email.Incoming.MessageProcessor.MessageToken;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Obverel.Services.Email.Incoming.MessageProcessor.Repositories
{
  public class DapperTokenDefinitionRepository : DapperBase, ITokenDefinitionRepository {
    private const string _sqlToRetrieveActiveTokenDefinitions = @"
SELECT t.MappingName, t.Action
    FROM IEM_EmailTokens t
    WHERE t.Active = 1
";

    public DapperTokenDefinitionRepository(IDbConnection connection, ILogger<DapperTokenDefinitionRepository> logger)
      : base(connection, logger) 
    { 
      logger.LogEntry();
      logger.LogExit();
    }

    public async Task<IList<TokenDefinition>> GetTokenDefinitions() {
      Logger.LogEntry();
      // An Action that does not parse throws during the Select, so one bad active row fails the
      // whole call.
      List<TokenDefinition> result = (await PerformActionOnOpenConnection(
        async (connection) => await connection.QueryAsync<TokenDefinitionRecord>(_sqlToRetrieveActiveTokenDefinitions, null, null, null, CommandType.Text)))
          .Select(MapTokenDefinitionRecordToTokenDefinition).ToList();
      Logger.LogOutgoingValues(new { result });
      Logger.LogExit();
      return result;
    }

    class TokenDefinitionRecord {
      public string Name { get; }
      public string Action { get; }

      /// <summary>
      /// Dapper binds the MappingName and Action columns to these parameter names, ignoring case.
      /// </summary>
      public TokenDefinitionRecord(string mappingName, string action) {
          Name = mappingName;
          Action = action;
      }
    }

    private static TokenDefinition MapTokenDefinitionRecordToTokenDefinition(TokenDefinitionRecord tokenDefinitionRecord) {
      return new TokenDefinition(
        tokenDefinitionRecord.Name,
        MapRecordActionToDefinitionAction(tokenDefinitionRecord.Action),
        MapRecordActionToUdfId(tokenDefinitionRecord.Action)
      );
    }

    /// <summary>
    /// Handles converting all UDF actions into just the single UDF action.
    /// </summary>
    /// <exception cref="Exceptions.UnknownTokenDefinitionException">
    /// The recordAction was not found in TokenAction; weird.
    /// </exception>
    private static TokenAction MapRecordActionToDefinitionAction(string recordAction) {
      string action = recordAction;
      // Any action ending in ":UDF-" and optional digits collapses to "UDF", ignoring case. For
      // example, both "Set:UDF-12" and "Set:UDF-" become "UDF".
      Match udfActionMatch = new Regex(@":UDF-\d*$", RegexOptions.IgnoreCase).Match(recordAction);
      if (udfActionMatch.Captures.Count > 0) {
          action = "UDF";
      }

      // Hyphens are removed before a parse that ignores case. A hyphenated action therefore maps
      // only if it equals a TokenAction name once its hyphens are gone.
      if (!Enum.TryParse(action.Replace("-", ""), true, out TokenAction mappedAction)) {
          throw new Exceptions.UnknownTokenDefinitionException("Token Action of '" + recordAction + "' is not known.");
      }
      return mappedAction;
    }

    private static int? MapRecordActionToUdfId(string recordAction) {
      int? udfId = null;
      GroupCollection udfNumberGroup = new Regex(@":UDF-(\d+)$", RegexOptions.IgnoreCase).Match(recordAction).Groups;
      // A successful match has two groups: the whole match, and the digits in group 1. For
      // "Set:UDF-12", the id is 12.
      if (udfNumberGroup.Count >= 2) {
          udfId = int.Parse(udfNumberGroup[1].Value);
      }
      return udfId;
    }
  }
}
