/*
 * Decides and stores the service level agreement applied to an issue, then keeps that record in
 * step with later edits. ProcessIssueSla is the entry point: it checks the global SLA switch,
 * works out the best matching agreement through CalculateSlasForIssue, and then removes, updates
 * in place, or deletes and recreates the issue's SLA record. CalculateSlasForIssue first tries an
 * asset-bound agreement, then resolves the submitter or assignee as a user or group and queries
 * agreements through a filter built by BuildSlaFilter. Helper failures are logged and rethrown as
 * generic exceptions, which the outer catch in ProcessIssueSla turns into an Error notice on the
 * response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obverel.Domain.Business.Issues.ServiceLevels.Interfaces;
using Obverel.Domain.Business.Issues.ServiceLevels.Models;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Create.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Issue.Create.ServiceLevelIssues;
using Obverel.Domain.Models.SLA.ServiceLevelAgreements;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Issues.ServiceLevels;

public class IssueSlaInteractor(
    ILogger<IssueSlaInteractor> logger,
    IIssueSlaRepository issueSlaRepository,
    ICachedParametersRepository cachedParametersRepository,
    IUserRepository userRepository,
    IGroupRepository groupRepository) : IIssueSlaInteractor
{
    private readonly ILogger<IssueSlaInteractor> _logger = logger;
    private readonly IIssueSlaRepository _issueSlaRepository = issueSlaRepository;
    private readonly ICachedParametersRepository _cachedParametersRepository = cachedParametersRepository;
    private readonly IUserRepository _userRepository = userRepository;
    private readonly IGroupRepository _groupRepository = groupRepository;

    /// <summary>
    /// ClientType values that BuildSlaFilter matches against: one for group-bound agreements, one
    /// for organization-bound ones.
    /// </summary>
    private const string _clientTypeGroup = "Group";
    private const string _clientTypeOrg = "Org";
    
    /// <summary>
    /// Returns a response carrying a Notice, Success or Error message, except on the
    /// delete-and-recreate path, which returns it with no message added.
    /// </summary>
    public async Task<ServiceLayerResponse> ProcessIssueSla(int issueIid, ProcessIssueSlaRequest request)
    {
        // A missing severity is treated as 0, which means "not chosen" in every check below.
        var severityIid = request.SeverityIid ?? 0;
        var result = new ServiceLayerResponse();
        try
        {
            // When the SLA parameter is off, nothing is read or written for the issue.
            if (!await _cachedParametersRepository.GetParameterValueAsBool(Globals.ApplicationParameter.ParmSlaDefault))
                return result.AddInfo<Notice>("SLA is not enabled.");
            
            // Check to see if this is an edit or a delete.
            if (severityIid == 0 && request.Mode == IssueMode.Remove)
            {
                // Removal happens only when no severity was sent, so a Remove request that carries
                // a severity goes through the normal recalculation instead.
                await _issueSlaRepository.RemoveServiceLevelIssue(issueIid);
                return result.AddInfo<Success>("SLA removed successfully.");
            }

            // Get the current applied SLA ID
            var currentAppliedSlaId = await _issueSlaRepository.GetCurrentAppliedSlaId(issueIid);

            // Calculate SLAs
            var slaCalcResult = await CalculateSlasForIssue(issueIid, request);

            // Get severity from SLA (if not provided)
            if (severityIid == 0 && slaCalcResult != null && (slaCalcResult.DefaultSeverityIid ?? 0) > 0) 
                severityIid = slaCalcResult.DefaultSeverityIid.Value;

            // Check if updating current SLA
            if (slaCalcResult == null && currentAppliedSlaId > 0)
            {
                await _issueSlaRepository.RemoveServiceLevelIssue(issueIid);
                return result.AddInfo<Success>("SLA removed successfully.");
            }

            // The same agreement still wins, so the existing record keeps its data and only
            // severity, first-call resolution and response time are rewritten.
            if (slaCalcResult != null && slaCalcResult.AgreementIid == currentAppliedSlaId)
            {
                // Check to see what the changes are
                var updateData = new UpdateServiceLevelIssue
                {
                    IssueIid = issueIid,
                    FirstCallResolution = request.IsFirstCallResolution,
                    SeverityIid = severityIid,
                    ResponseTime = request.ResponseTime,
                };
                await _issueSlaRepository.UpdateServiceLevelIssue(updateData);
                return result.AddInfo<Success>("SLA updated successfully.");
            }

            // Determine first response time
            DateTime? firstResponseTime = await GetFirstResponseNoteDate(issueIid, request);

            // Delete and recreate SLA prep
            var createData = new CreateServiceLevelIssue
            {
                IssueIid = issueIid,
                AgreementIid = slaCalcResult?.AgreementIid,
                SeverityIid = severityIid,
                FirstCallResolution = request.IsFirstCallResolution,
                ResponseTime = firstResponseTime,
            };

            // Delete existing and create new
            await _issueSlaRepository.RemoveServiceLevelIssue(issueIid);
            await _issueSlaRepository.CreateServiceLevelIssue(createData);

            // Calculate first response time
            if (firstResponseTime != null && await ExecuteFirstResponseCalculation(issueIid) is {} val)
            {
                await _issueSlaRepository.UpdateResponseTime(issueIid, (float)val);
            }

            return result;
        }
        catch (Exception e)
        {
            // Catches errors rethrown by the helpers as well as repository errors raised directly
            // in this method.
            _logger.LogError(e, "Error in IssueSubmitSlaProcess for issue {IssueIid}", issueIid);
            return result.AddInfo<Error>($"An error occurred while processing SLA for issue {issueIid}");
        }
    }

    /// <summary>
    /// Returns the winning agreement, or null when the SLA user cannot be found or no agreement
    /// matches.
    /// </summary>
    private async Task<SlaCalcResult?> CalculateSlasForIssue(int issueIid, ProcessIssueSlaRequest request)
    {
        try
        {
            var slaAsset = await TryGetAssetSla(issueIid);
            // An asset agreement with AgreementIid 0 counts as no match, so the search falls
            // through to the user or group query.
            if (slaAsset != null && slaAsset.AgreementIid != 0) return slaAsset;
            
            //  Not (Or no) Asset SLA Detected on the Issue Record,  Query normally
            var attributeToUseForSla = (await _cachedParametersRepository.GetParameterValueAsString(Globals.ApplicationParameter.ParmSlaAttributeToUse)).ToLower();
            // Any parameter value other than "submitter", compared case-insensitively, selects the
            // assignee.
            var userIdToQuery = attributeToUseForSla == "submitter" 
                ? request.Submitter?.Id 
                : request.Assignee?.Id;

            if (userIdToQuery == null)
            {
                return null;
            }

            // See if it's a user
            var userData = await _userRepository.GetById(userIdToQuery);
            Obverel.Domain.Models.Group.Group? groupData = null;
            
            // It's either a user or a group, so don't both checking if it's a group if we have a user
            if (userData == null)
            {
                // The same id is tried as a group only when no user has it.
                groupData = await _groupRepository.GetByIdAsync(userIdToQuery);
                if (groupData == null)
                {
                    return null;
                }
            }

            SlaCalcRootFilter filter;
            if(userData != null)
            {
                // Get client values for the user's groups
                var clientIidValues = await GetClientIidValuesForUser(userData);
                
                // For submit SLA, we only filter by severity if it's provided
                filter = BuildSlaFilter(clientIidValues, request.SeverityIid, userData.PrimaryOrganization?.Id);
            }
            else
            {
                // The data is a group is the "user" on the Issue is a Group
                var clientIidValues = GetClientIidValuesForGroup(groupData!);
                // groupData is non-null here because the null case returned above.
                filter = BuildSlaFilter(clientIidValues, request.SeverityIid, groupData!.PrimaryOrganizationId);
            }

            // Execute the query
            var results = (await _issueSlaRepository.IssueSubmitSlaCalcQuery(filter)).ToList();

            if (!results.Any())
                return null;

            // Sort by response time and set default severity if needed
            var sortedResults = results.OrderBy(s => s.ResponseTime);

            if (request.SeverityIid.HasValue && request.SeverityIid != 0)
            {
                // The deferred sort runs again for FirstOrDefault, but the ordering over the same
                // list is stable, so the same object is returned with the severity set here.
                sortedResults.ElementAt(0).DefaultSeverityIid = request.SeverityIid ?? 0;
            }

            return sortedResults.FirstOrDefault();
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error calculating SLAs for issue {IssueIid}", issueIid);
            // The original exception is logged here only; the caller sees this generic message.
            throw new Exception("Unable to retrieve SLA data for the issue.");
        }
    }

    private async Task<DateTime?> GetFirstResponseNoteDate(int issueIid, ProcessIssueSlaRequest request)
    {
        try
        {
            // The submitter id, possibly null, is passed to the repository with the issue id.
            return await _issueSlaRepository.GetFirstResponseNoteDate(issueIid, request.Submitter?.Id);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error getting First Response Note for issue {IssueIid}", issueIid);
            throw new Exception("Unable to retrieve First Response Note for the issue.");
        }
    }

    private async Task<double?> ExecuteFirstResponseCalculation(int issueIid)
    {
        try
        {
            var result = await _issueSlaRepository.ExecuteFirstResponseCalculation(issueIid);
            return result;
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error calculating first response calculation.");
            // Failure is reported as -1 instead of an exception.
            return -1;
        }
    }

   /// <summary>
   /// Returns null when asset SLAs are switched off or the issue has no assets; otherwise returns
   /// whatever the repository finds for the issue's assets.
   /// </summary>
   private async Task<SlaCalcResult?> TryGetAssetSla(int issueIid)
   {
       if (!await _cachedParametersRepository.GetParameterValueAsBool(Globals.ApplicationParameter.ParmSla_UseAssetSla))
           return null;

       var assets = await _issueSlaRepository.GetAssetsOnIssue(issueIid);
       if (assets.AssetCount == 0)
           return null;

       var slaData = await _issueSlaRepository.GetAssetSlas(issueIid);
       return slaData;
   }

   /// <summary>
   /// Builds two branches joined by OR: group agreements whose ClientIid is in clientIidValues, and
   /// organization agreements whose ClientIid is the primary organization. Both branches require
   /// IsWithinCoverage. Example: ids [5, 7], severity 3 and organization 12 give (ClientIid in 5 or
   /// 7, Group, severity 3) OR (ClientIid 12, Org, severity 3). With a severity of 0 or null, the
   /// severity filter is left out of both branches. A null organization becomes 0 through
   /// GetValueOrDefault.
   /// </summary>
   private static SlaCalcRootFilter BuildSlaFilter(List<int> clientIidValues, int? severityIid, int? primaryOrganizationId = 0)
    {
        // This method now builds a nested filter structure that supports dynamic severity filtering.
        //Filter structure: 
        //  ClientIid IN [x] OR 
        //  ClientType = Group AND
        //     (IsWithinCoverage = 1 
        //      AND fltSeverityIid.Values = @SeverityIid OR @SeverityIid IN (0, NULL))
        // OR ClientIid IN [y] OR 
        //  ClientType = Org AND
        //     (IsWithinCoverage = 1 
        //      AND fltSeverityIid.Values = @SeverityIid OR @SeverityIid IN (0, NULL))
        
        // Parent filter: OR logic between group filters and org filters
        var filter = new SlaCalcFilter
        {
            QueryOperator = LogicalOperator.Or,
            NestedFilters =
            [
                // Nested Filter 1: Group-based SLA
                new SlaCalcFilter
                {
                    IsWithinCoverage = true,
                    ClientIid = new IntFilter
                    {
                        Type = IntMatchType.Equal,
                        Values = clientIidValues
                    },
                    ClientType = new StringFilter
                    {
                        Type = StringMatchType.Equal,
                        Values = [_clientTypeGroup]
                    },
                    // Conditionally add severity filter - empty list becomes null
                    SeverityIid = severityIid != 0 && severityIid != null
                        ? new IntFilter 
                        { 
                            Type = IntMatchType.Equal, 
                            Values = [severityIid.GetValueOrDefault()] 
                        } 
                        : null
                },
                
                // Nested Filter 2: Organization-based SLA
                new SlaCalcFilter
                {
                    IsWithinCoverage = true,
                    ClientIid = new IntFilter
                    {
                        Type = IntMatchType.Equal,
                        Values = [primaryOrganizationId.GetValueOrDefault()]
                    },
                    ClientType = new StringFilter
                    {
                        Type = StringMatchType.Equal,
                        Values = [_clientTypeOrg]
                    },
                    // Conditionally add severity filter - empty list becomes null
                    SeverityIid = severityIid != 0 && severityIid != null
                        ? new IntFilter 
                        { 
                            Type = IntMatchType.Equal, 
                            Values = [severityIid.GetValueOrDefault()] 
                        } 
                        : null
                }
            ]
        };

        return new SlaCalcRootFilter
        {
            Filter = filter,
        };
    }

    /// <summary>
    /// A user with no groups is matched by UserNumber; otherwise only the GroupIid of each group is
    /// used, and the user number is not added.
    /// </summary>
    private async Task<List<int>> GetClientIidValuesForUser(Obverel.Domain.Models.User.User userData)
    {
        // Only query user groups for users, not groups
        List<int> clientIidValues;
        var userGroups = (await _userRepository.GetUsersGroups(userData.Id)).ToList();
        if (!userGroups.Any())
        {
            clientIidValues = [userData.UserNumber];
        }
        else
        {
            clientIidValues = userGroups.Select(g => g.GroupIid).ToList();
        }

        return clientIidValues;
    }
    
    /// <summary>
    /// An issue owned by a group matches only on that group's GroupNumber.
    /// </summary>
    private static List<int> GetClientIidValuesForGroup(Obverel.Domain.Models.Group.Group userData)
    {
        return [userData.GroupNumber];
    }
}
