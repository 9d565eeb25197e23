/*
 * Loads one row that pairs the settings table name with five field labels and returns it with
 * every label decoded. The async and sync readers run the same SQL and share DecodeEncodedLabels,
 * so a change to the query must be made in both readers.
 */
using Microsoft.Extensions.Logging;
using Dapper;
using Obverel.Domain.DataAccess.Models.SpecialFunctions;
using Obverel.Domain.DataAccess.Repository.SpecialFunctions.interfaces;
using static Obverel.Domain.Encoding.LegacyEncoding;

namespace Obverel.Domain.DataAccess.Repository.SpecialFunctions;

public class SpecialFunctionRepository : DapperRepository, ISpecialFunctionRepository
{
    public SpecialFunctionRepository(
        System.Data.IDbConnection connection,
        ILogger<SpecialFunctionRepository> logger)
        : base(connection, logger) { }

    public async Task<SpecialFunctionLabels> GetSpecialFunctionLabels()
    {
        // CROSS JOIN with TOP(1) keeps only the first combination of the two tables. If either
        // table is empty there is no row, and QueryFirstAsync throws.
        var rawTableRow = await _connection.QueryFirstAsync<SpecialFunctionLabels>(
            """
                SELECT TOP(1) s.TableName AS TableLabel, l.Field1Label, l.Field2Label, l.Field3Label, l.Field4Label, l.Field5Label
                FROM SpecFuncSettings s
                    CROSS JOIN SpecialFunction1Labels l
                """
        );

        return DecodeEncodedLabels(rawTableRow);
    }

    public SpecialFunctionLabels GetSpecialFunctionLabelsSync()
    {
        var rawTableRow = _connection.QueryFirst<SpecialFunctionLabels>(
            """
                SELECT TOP(1) s.TableName AS TableLabel, l.Field1Label, l.Field2Label, l.Field3Label, l.Field4Label, l.Field5Label
                FROM SpecFuncSettings s
                    CROSS JOIN SpecialFunction1Labels l
                """
        );

        return DecodeEncodedLabels(rawTableRow);
    }

    /// <summary>
    /// The table label goes through the quadrupled-apostrophe decoder and the five field labels
    /// through the doubled one. A new label column needs its own line here.
    /// </summary>
    private SpecialFunctionLabels DecodeEncodedLabels(SpecialFunctionLabels rawTableRow)
    {
        return new SpecialFunctionLabels
        {
            TableLabel = StringAsQuadrupledApostropheHtml.Decode(rawTableRow.TableLabel),
            Field1Label = StringAsDoubledApostropheHtml.Decode(rawTableRow.Field1Label),
            Field2Label = StringAsDoubledApostropheHtml.Decode(rawTableRow.Field2Label),
            Field3Label = StringAsDoubledApostropheHtml.Decode(rawTableRow.Field3Label),
            Field4Label = StringAsDoubledApostropheHtml.Decode(rawTableRow.Field4Label),
            Field5Label = StringAsDoubledApostropheHtml.Decode(rawTableRow.Field5Label)
        };
    }
}
