/*
 * Checks an email's sender address, sender name and subject against blocked keyword lists loaded
 * from a repository, and returns every keyword that matched. ContainsBlockedKeyword loads the
 * sender-address and subject lists on each call. It then routes each field through
 * DoesFieldContainKeywords, which splits a list by IsExactMatch: non-exact keywords get a
 * case-insensitive substring test and exact ones a case-insensitive whole-value comparison. A null
 * field yields no matches.
 */
using Obverel.Services.Email.Common;
using Obverel.Services.Email.Common.ExtensionMethods;
using Obverel.Services.Email.Incoming.EmailRetriever.Retrievers;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Obverel.Services.Email.Incoming.EmailRetriever.BlockedKeyword;

public class BlockedKeywordChecker : IBlockedKeywordChecker
{
    private readonly IBlockedKeywordsRepository _blockedKeywordsRepository;
    private readonly ILogger<BlockedKeywordChecker> _logger;

    public BlockedKeywordChecker(IBlockedKeywordsRepository blockedKeywordsRepository,
           ILogger<BlockedKeywordChecker> logger)
    {
        logger.LogEntry();
        _blockedKeywordsRepository = blockedKeywordsRepository;
        _logger = logger;

        _logger.LogExit();
    }

    /// <summary>
    /// Lowercases both sides with the invariant culture, so "SPAM" matches "Buy spam now"; the text
    /// is lowercased again for each keyword.
    /// </summary>
    private IEnumerable<string> DoesTextContainKeyword(string? textToCheck, IEnumerable<string?> blockedKeywords)
    {
        return textToCheck is not null
            ? blockedKeywords.Where(k => textToCheck.ToLowerInvariant().Contains(k!.ToLowerInvariant()))
            : new List<string>();
    }

    private IEnumerable<string> DoesTextMatchKeywordExactly(string? textToCheck,
        IEnumerable<string?> blockedKeywords)
    {
        return textToCheck is not null
            ? blockedKeywords.Where(k => string.Equals(textToCheck, k,
                StringComparison.InvariantCultureIgnoreCase))
            : new List<string>();
    }

    public async Task<IEnumerable<string>> ContainsBlockedKeyword(Retrievers.Email? emailToCheck)
    {
        _logger.LogEntry();
        _logger.LogIncomingValues(new { emailToCheck });

        var allFromAddressKeywords =
            (await _blockedKeywordsRepository.GetAllFromAddressKeywords()).ToList();

        var allSubjectKeywords =
            (await _blockedKeywordsRepository.GetAllSubjectKeywords()).ToList();

        var blockedKeywords = new List<string>();

        // Check for Keywords in the From Address
        blockedKeywords.AddRange(DoesFieldContainKeywords(emailToCheck?.FromAddress, allFromAddressKeywords));

        // Check for Keywords in the From Name
        blockedKeywords.AddRange(DoesFieldContainKeywords(emailToCheck?.FromName, allFromAddressKeywords));

        // Check for Keywords in the Subject
        blockedKeywords.AddRange(DoesFieldContainKeywords(emailToCheck?.Subject, allSubjectKeywords));

        _logger.LogOutgoingValues(new { blockedKeywords });
        _logger.LogExit();
        return blockedKeywords;
    }

    /// <summary>
    /// Returns a deferred query that is evaluated when the caller's AddRange enumerates it.
    /// </summary>
    private IEnumerable<string> DoesFieldContainKeywords(string? partOfEmail,
        List<BlockedKeyword> allFromAddressKeywords)
    {
        return DoesTextContainKeyword(partOfEmail,
                allFromAddressKeywords.Where(s => s.IsExactMatch is false).Select(s => s.Value))
            .Concat(DoesTextMatchKeywordExactly(partOfEmail,
                allFromAddressKeywords.Where(s => s.IsExactMatch).Select(s => s.Value)));
    }
}
