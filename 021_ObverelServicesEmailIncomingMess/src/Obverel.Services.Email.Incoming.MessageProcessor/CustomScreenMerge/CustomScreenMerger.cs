/*
 * Adjusts a new issue to the custom screen of its issue type. It loads that type's screen
 * definitions and returns a copy of the issue, made with CloneWith, that keeps PriorityId only
 * when the screen has a Priority field with a non-negative DisplayOrder. Otherwise the copy's
 * priority is 0.
 */
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;

namespace Obverel.Services.Email.Incoming.MessageProcessor.CustomScreenMerge;

public class CustomScreenMerger : ICustomScreenMerger
{
    /// <summary>
    /// Compared exactly, including case, with each definition's FieldName.
    /// </summary>
    private const string _priorityFieldName = "Priority";

    private readonly ILogger<CustomScreenMerger> _logger;

    private readonly ICustomScreenRepository _customScreenRepository;

    public CustomScreenMerger(ILogger<CustomScreenMerger> logger, ICustomScreenRepository customScreenRepository)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _logger.LogEntry();
        _customScreenRepository = customScreenRepository ?? throw new ArgumentNullException(nameof(customScreenRepository));
        _logger.LogExit();
    }

    public async Task<NewIssue> Merge(NewIssue issue)
    {
        _logger.LogEntry();
        _logger.LogIncomingValues(new { issue });
        var definitions = await _customScreenRepository.GetCustomScreen(issue.IssueTypeId);
        var result = issue.CloneWith(
            newPriorityId: DoesCustomScreenHavePriority(definitions) ? issue.PriorityId : 0);
        _logger.LogOutgoingValues(new { });
        _logger.LogExit();
        return result;
    }

    private static bool DoesCustomScreenHavePriority(IEnumerable<CustomScreenDefinition> customScreenDefinition)
    {
        // An empty definition list gives false, and so does a Priority entry with DisplayOrder -1;
        // a DisplayOrder of 0 or more counts as present.
        return customScreenDefinition.Any(c => c.FieldName == _priorityFieldName && c.DisplayOrder >= 0);
    }
}
