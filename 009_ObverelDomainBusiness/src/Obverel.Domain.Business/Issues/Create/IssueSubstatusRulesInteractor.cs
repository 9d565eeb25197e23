/*
 * Applies automatic substatus rules to issues. ProcessSubstatusRequest first requires the
 * status-fields parameter to be on and the issue type's form to have a substatus field. It skips
 * opens where an authorized user already chose a substatus. It then asks the rules repository for
 * a rule matching the current substatus, what is changing, the request type, whether the user is
 * the submitter and whether both share a primary organization. When a rule gives a different
 * positive substatus, it writes substatus history and an audit entry under "System", then sets the
 * substatus on the issue. ProcessManySubstatusRequests runs that path for each request in turn and
 * stops at the first error.
 */
using AutoMapper;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Issues.Create.Interfaces;
using Obverel.Domain.Business.Issues.Create.Models;
using Obverel.Domain.Business.Issues.Create.Wrappers.Interfaces;
using Obverel.Domain.Business.Issues.History.Models;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Create.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Automation;
using Obverel.Domain.Models.Issue.History.IssueAuditHistory;
using Obverel.Domain.Models.Issue.History.IssueSubstatusHistory;
using Obverel.Domain.Models.User;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Issues.Create;

public class IssueSubstatusRulesInteractor : IIssueSubstatusRulesInteractor
{
    private readonly ILogger<IIssueSubstatusRulesInteractor> _logger;
    private readonly ISaveIssueHistoryWrapper _issueHistoryWrapper;
    private readonly ICachedParametersRepository _parametersRepository;
    private readonly ISubstatusRulesRepository _substatusRulesRepository;
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly ICustomScreenRepository _issueFormRepository;
    private readonly IUserRepository _userRepository;
    private readonly IIssueSaveRepository _issueRepository;
    private readonly IMapper _mapper;

    public IssueSubstatusRulesInteractor(
        ILogger<IIssueSubstatusRulesInteractor> logger,
        ISaveIssueHistoryWrapper issueHistoryWrapper,
        ICachedParametersRepository parametersRepository,
        ISubstatusRulesRepository substatusRulesRepository,
        IClaimsAuthorizer claimsAuthorizer,
        ICustomScreenRepository issueFormRepository,
        IUserRepository userRepository,
        IIssueSaveRepository issueRepository,
        IMapper mapper)
    {
        _logger = logger;
        _issueHistoryWrapper = issueHistoryWrapper;
        _parametersRepository = parametersRepository;
        _substatusRulesRepository = substatusRulesRepository;
        _claimsAuthorizer = claimsAuthorizer;
        _issueFormRepository = issueFormRepository;
        _userRepository = userRepository;
        _issueRepository = issueRepository;
        _mapper = mapper;
    }

    public async Task<ServiceLayerResponse> ProcessSubstatusRequest(ProcessSubStatusRequest request, IUserIds initiatingUser)
    {
        try
        {
            // The `||` short-circuits, so the form lookup is skipped when the parameter is off. A
            // disabled feature returns an empty response, not an error.
            if (!await _parametersRepository.GetParameterValueAsBool(Globals.ApplicationParameter.UseStatusFields)
                ||
                !await DoesIssueFormContainSubstatusField(request.IssueTypeId))
            {
                _logger.LogTrace("Substatus rules are not enabled for this issue: {issueNbr}", request.IssueNumber);
                return new ServiceLayerResponse();
            }
            
            // On open, a user holding AccessToSubstatus who chose a positive substatus keeps it.
            // Rules still run on open when the claim is missing or no substatus was set.
            if (request.RequestType == RequestType.Open
                && await _claimsAuthorizer.Authorize(AuthorizationClaim.AccessToSubstatus, initiatingUser)
                && request.Substatus > 0)
            {
                _logger.LogTrace("Substatus has already been set for issue: {issueNbr}", request.IssueNumber);
                return new ServiceLayerResponse();
            }

            // A missing substatus is sent as 0, and the request type is sent as its int value. The
            // submitter match ignores case, and a null SubmitterId throws here, which the catch
            // turns into an Error.
            var rule = await _substatusRulesRepository.GetApplicableSubstatusRule(
                request.Substatus ?? 0,
                request.IsAssignedBeingChanged,
                request.IsNextActionBeingChanged,
                request.IsNoteBeingAdded,
                request.SubmitterId.Equals(initiatingUser.Id, StringComparison.InvariantCultureIgnoreCase),
                await DoUserOrganizationsMatch(initiatingUser.Id, request.SubmitterId),
                (int)request.RequestType);

            // Nothing is applied when no rule is found, its SubstatusID is 0 or less, or it equals
            // the current value. For example, current 3 with rule 3 returns at once, while current
            // 3 with rule 5 goes on to write history and set 5.
            if (!(rule?.SubstatusID > 0)
                || rule.SubstatusID == request.Substatus)
            {
                return new ServiceLayerResponse();
            }
            
            // History and audit are written before the issue row. The response returned by the
            // history step is not inspected, so its messages are not passed to the caller.
            await UpdateSubstatusHistoryFromRule(request, rule, initiatingUser);
            await UpdateSubstatusOnIssue(request.IssueNumber, rule.SubstatusID, request.Substatus, initiatingUser);
            
            return new ServiceLayerResponse();
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error processing substatus rules");
            return new ServiceLayerResponse().AddInfo<Error>("Error processing substatus rules");
        }
    }

    public async Task<ServiceLayerResponse> ProcessManySubstatusRequests(
        IEnumerable<ProcessSubStatusRequest> requests, 
        IUserIds initiatingUser)
    {
        var mainResponse = new ServiceLayerResponse();
        try
        {
            // This early check avoids the loop when the feature is off; each
            // ProcessSubstatusRequest call still reads the parameter again along with its own form
            // check.
            if (!await _parametersRepository.GetParameterValueAsBool(Globals.ApplicationParameter.UseStatusFields))
            {
                _logger.LogTrace("Substatuses are not enabled");
                return new ServiceLayerResponse();
            }
            
            // Requests run one at a time, so changes already applied to earlier issues stay in
            // place when a later request returns an error.
            foreach (var request in requests)
            {
                var response = await ProcessSubstatusRequest(request, initiatingUser);
                mainResponse.MergeInformation(response);

                // The stop on HasErrors applies to everything merged so far; a Notice or other
                // non-error message does not end the loop.
                if (mainResponse.HasErrors)
                {
                    _logger.LogWarning("Errors occurred while processing substatus rules for issue {issueNbr}", request.IssueNumber);
                    return mainResponse;
                }
            }

            return mainResponse;
        }
        catch (Exception e)
        {
            // ProcessSubstatusRequest catches its own exceptions, so this catch only sees failures
            // from the parameter lookup, merging or enumerating the requests. Messages gathered so
            // far are replaced by a new response.
            _logger.LogError(e, "Error processing substatus rules for multiple issues");
            return new ServiceLayerResponse().AddInfo<Error>("Error processing substatus rules for multiple issues");
        }
    }

    private async Task UpdateSubstatusOnIssue(int issueNumber, 
        int newSubStatusId, 
        int? oldSubStatusId,
        IUserIds initiatingUser)
    {
        _logger.LogTrace("Updating substatus on issue {issueNbr} from {oldSubStatusId} to {newSubStatusId}", 
            issueNumber, 
            oldSubStatusId,
            newSubStatusId);
        await _issueRepository.SetSubstatus(issueNumber, newSubStatusId, initiatingUser.Id);
    }

    /// <summary>
    /// The null-aware `==` on the organization ids treats two users with no primary organization as
    /// a match, and one missing with one set as no match.
    /// </summary>
    private async Task<bool> DoUserOrganizationsMatch(string user1Id, string user2Id)
    {
        User user1 = await _userRepository.GetById(user1Id);
        User user2 = await _userRepository.GetById(user2Id);
        return user1.PrimaryOrganization?.Id == user2.PrimaryOrganization?.Id;
    }

    /// <summary>
    /// A one-element collection is passed and First() is read, so the repository must return an
    /// entry for the type. Otherwise First throws, and the caller's catch reports an Error.
    /// </summary>
    private async Task<bool> DoesIssueFormContainSubstatusField(int issueTypeId)
    {
        return (await _issueFormRepository
            .GetFieldPresenceForIssueTypes([ issueTypeId ]))
            .First().IsSubstatusPresent;
    }
    
    /// <summary>
    /// The history and audit records are attributed to "System", while the initiating user is still
    /// passed to the wrapper. AutoMapper turns the rule into the AuditIssueRequest, and only the
    /// audit call's response is returned.
    /// </summary>
    private async Task<ServiceLayerResponse> UpdateSubstatusHistoryFromRule(
        ProcessSubStatusRequest request,
        SubstatusRule rule,
        IUserIds initiatingUser)
    {
        var substatusHistoryRequest = new SubstatusHistory
        {
            IssueIid = request.IssueNumber,
            SubstatusIid = rule.SubstatusID,
            ModifiedById = "System",
            ModifiedStartDate = DateTime.Now
        };

        await _issueHistoryWrapper.SaveSubstatusHistory(substatusHistoryRequest, initiatingUser);

        var auditRequest = 
            new AuditRequestContext(OperationType.ApplySubstatusRule)
            {
                IssueIid = request.IssueNumber,
                InitiatingUserId = "System"
            };
        var mappedRequest = _mapper.Map<AuditIssueRequest>(rule);
        
        return await _issueHistoryWrapper.SaveAuditHistory(auditRequest, mappedRequest, initiatingUser);
    }
}
