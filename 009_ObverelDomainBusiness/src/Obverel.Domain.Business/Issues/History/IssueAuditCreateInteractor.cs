/*
 * Records field-level change audits for an issue when the EnableIssueChangeAudit application
 * parameter is on. CreateIssueAudit checks the request and loads two sets of display values for
 * the requested fields. The new set comes from the incoming request through the repository. The
 * old set comes from the prior issue state. The audit factory builds audit rows from the two sets,
 * and the rows are bulk-inserted. The prior state is an empty set on issue creation, the caller's
 * oldIssue when given, or else an issue found by id and mapped through AutoMapper. Any exception
 * is logged and returned as an Error response.
 */
using System.Collections.Immutable;
using Obverel.Domain.Business.Issues.History.Interfaces;
using Obverel.Domain.Business.Issues.History.Models;
using Obverel.Domain.Business.Issues.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.DataAccess.Repository.Issues.History.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.History.IssueAuditHistory;
using Microsoft.Extensions.Logging;
using AutoMapper;

namespace Obverel.Domain.Business.Issues.History;

public class IssueAuditCreateInteractor : IIssueAuditCreateInteractor
{
    private readonly IIssueAuditCreateRepository _issueAuditCreateRepository;
    private readonly IAuditFactoryInteractor _auditFactoryInteractor;
    private readonly IIssueSearchInteractor _issueSearchInteractor;
    private readonly IApplicationParameterInteractor _applicationParameterInteractor;
    private readonly IMapper _mapper;
    private readonly ILogger<IssueAuditCreateInteractor> _logger;

    public IssueAuditCreateInteractor(
        IIssueAuditCreateRepository issueAuditCreateRepository,
        IAuditFactoryInteractor auditFactoryInteractor,
        IIssueSearchInteractor issueSearchInteractor,
        IApplicationParameterInteractor applicationParameterInteractor,
        IMapper mapper,
        ILogger<IssueAuditCreateInteractor> logger)

    {
        _issueAuditCreateRepository = issueAuditCreateRepository;
        _auditFactoryInteractor = auditFactoryInteractor;
        _issueSearchInteractor = issueSearchInteractor;
        _applicationParameterInteractor = applicationParameterInteractor;
        _mapper = mapper;
        _logger = logger;
    }
    public async Task<ServiceLayerResponse> CreateIssueAudit(AuditRequestContext requestContext, AuditIssueRequest request, IUserIds initiatingUser, ViewIssue? oldIssue = null)
    {
        var response = new ServiceLayerResponse();

        try
        {
            // When the parameter is unset, the default false applies, so auditing is off and the
            // call returns a response with no messages.
            if (!_applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(Globals.ApplicationParameter.EnableIssueChangeAudit, false))
                return response;

            // For example, an IssueIid of 0 or a null FieldsToAudit logs the id and returns
            // "Invalid Request" before any lookup is made.
            if (requestContext.IssueIid <= 0 || request == null || initiatingUser == null || requestContext.FieldsToAudit == null)
            {
                LogAdapter.ErrorFormat(_logger, "Invalid audit request for issue: {IssueNbr}", requestContext.IssueIid);
                return response.AddInfo<Error>("Invalid Request");
            }

            // An empty field list is not an error: there is nothing to compare, so nothing is
            // written.
            if (!requestContext.FieldsToAudit.Any())
                return response;

            var newDisplayValues = await GetNewDisplayValues(request, requestContext);
            var oldDisplayValues = await GetOldDisplayValues(requestContext, initiatingUser, oldIssue);

            // A null on either side means that state could not be read, for example when the
            // search for an existing issue returns no rows.
            if (oldDisplayValues == null || newDisplayValues == null)
            {
                return response.AddInfo<Error>("Issue to audit not found");
            }

            var auditsResponse = await _auditFactoryInteractor.BuildAuditsFromFields(oldDisplayValues, newDisplayValues, requestContext);

            // A failed build passes its messages on through MergeInformation. A successful build
            // with no rows means there is nothing to write, and the method returns without
            // inserting.
            if (!auditsResponse.IsSuccess || auditsResponse.Data == null || !auditsResponse.Data.Any())
            {
                 return response.MergeInformation(auditsResponse);
            }
            // Reached only with at least one audit row, so the bulk insert is never handed an
            // empty set.
            await _issueAuditCreateRepository.BulkInsertIssueAudits(auditsResponse.Data);
            
            return response;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error occurred while creating issue audit");
            return response.AddInfo<Error>("Error occurred while creating issue audit");
        }
    }

    /// <summary>
    /// The new values come from the incoming request, limited to the fields in
    /// context.FieldsToAudit, rather than from the stored issue.
    /// </summary>
    private async Task<ViewAuditableFields?> GetNewDisplayValues(AuditIssueRequest request, AuditRequestContext context)
    {
        return await _issueAuditCreateRepository.GetDisplayValuesForAuditableFields(request, context.FieldsToAudit);
    }

    /// <summary>
    /// Supplies the baseline for comparison and returns null only when the issue search finds
    /// nothing.
    /// </summary>
    private async Task<ViewAuditableFields?> GetOldDisplayValues(AuditRequestContext context, IUserIds initiatingUser, ViewIssue? oldIssue = null)
    {
        // A new issue has no earlier state, so an empty set of fields serves as the baseline
        // against which the new values are compared.
        if (context.OperationType == OperationType.IssueCreate)
        {
            return new ViewAuditableFields();
        }

        ViewIssue? issue;
        // A caller that already holds the prior issue passes it in, which avoids a search.
        if (oldIssue != null)
        {        
            issue = oldIssue;
        }
        else
        {
            // Searches by Iid alone, on behalf of the initiating user, and takes the first match.
            var result = await _issueSearchInteractor.Search(new AdvancedIssueRootFilter
            {
                Filter = new AdvancedIssueFilter { Iid = context.IssueIid },
            }, initiatingUser);
            if (result?.Data == null || !result.Data.Any())
                return null;

            issue = result.Data.First();
        }

        // Both the supplied and the searched issue go through the same mapping, so the old and new
        // values share the ViewAuditableFields shape the audit factory compares.
        return _mapper.Map<ViewAuditableFields>(issue);
    }
}
