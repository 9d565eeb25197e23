using System;
using Obverel.Services.Email.Common.ExtensionMethods;
using Obverel.Services.Email.Incoming.Common;
using Microsoft.Extensions.Logging;

namespace Obverel.Services.Email.Incoming.MessageProcessor.IssueTypeMerge
{
    /// <summary>
    /// Merges the incoming issue with updating issue type
    /// </summary>
    /// <seealso cref="Obverel.Services.Email.Incoming.MessageProcessor.IssueTypeMerge.IIssueTypeMerger" />
    public class IssueTypeMerger : IIssueTypeMerger
    {
        private ILogger<IssueTypeMerger> _logger { get; }

        /// <summary>
        /// Issue type merger. Merges issue with given issue type
        /// </summary>
        /// <param name="logger">logger</param>
        /// <exception cref="System.ArgumentNullException">logger</exception>
        public IssueTypeMerger(ILogger<IssueTypeMerger> logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _logger.LogEntry();
            _logger.LogExit();
        }

        /// <summary>
        /// Merges the specified issue with the issue type.
        /// </summary>
        /// <param name="issue">The issue.</param>
        /// <param name="issueType">Type of the issue.</param>
        /// <returns></returns>
        public NewIssue Merge(NewIssue issue, IssueTypeTree issueType)
        {
            _logger.LogEntry();
            _logger.LogIncomingValues(new { issue, issueType });
            var newIssue = issue;
            // The result's type comes wholly from issueType. A missing subtype id becomes 0
            // through GetValueOrDefault, so a tree with IssueTypeId 3 and only SubType1Id 7 yields
            // 3, 7, 0, 0, 0. Neither argument may be null.
            var returnValue =  newIssue.CloneWith(
                    newIssueTypeId: issueType.IssueTypeId,
                    newSubType1Id: issueType.SubType1Id.GetValueOrDefault(),
                    newSubType2Id: issueType.SubType2Id.GetValueOrDefault(),
                    newSubType3Id: issueType.SubType3Id.GetValueOrDefault(),
                    newSubType4Id: issueType.SubType4Id.GetValueOrDefault()
                    );

            // The clone, not the input issue, is what gets logged and returned.
            _logger.LogOutgoingValues(new {returnValue});
            _logger.LogExit();
            return returnValue;
        }
    }
}
