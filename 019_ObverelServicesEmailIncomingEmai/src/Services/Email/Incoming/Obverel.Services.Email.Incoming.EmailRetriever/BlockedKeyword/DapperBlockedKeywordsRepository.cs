/*
 * Runs one parameterized query through DapperRepository.ExecuteQuery, filtered by KeywordType, and
 * maps the Value and IsExactMatch column aliases onto BlockedKeyword.
 */
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Obverel.Domain.DataAccess.Repository;
using Microsoft.Extensions.Logging;

namespace Obverel.Services.Email.Incoming.EmailRetriever.BlockedKeyword;

/// <summary>
/// Reads the incoming email blocked keywords (IEM_Keywords) that apply to the sender or to the subject.
/// </summary>
public class DapperBlockedKeywordsRepository : DapperRepository, IBlockedKeywordsRepository
{
    /// <summary>
    /// ExactMatch is cast to BIT so that IsExactMatch reads as a boolean; any nonzero stored number
    /// becomes true.
    /// </summary>
    private const string _sqlToSelectKeywords =
        "SELECT Keyword AS Value, CAST(ExactMatch AS BIT) AS IsExactMatch FROM IEM_Keywords WHERE KeywordType = @KeywordType";

    public DapperBlockedKeywordsRepository(IDbConnection connection, ILogger<DapperBlockedKeywordsRepository> logger) : base(connection, logger)
    {
    }

    /// <summary>
    /// The keyword type, From or Subject, is passed as a parameter instead of being placed into the
    /// SQL text.
    /// </summary>
    public Task<IEnumerable<BlockedKeyword>> GetAllFromAddressKeywords() =>
        ExecuteQuery<BlockedKeyword>(_sqlToSelectKeywords, new { KeywordType = "From" });

    public Task<IEnumerable<BlockedKeyword>> GetAllSubjectKeywords() =>
        ExecuteQuery<BlockedKeyword>(_sqlToSelectKeywords, new { KeywordType = "Subject" });
}
