/*
 * Decides which user a new issue should be assigned to. GetUserToAssign reads the application
 * feature state, maps the incoming CreateIssue into a CheckIssueAssignmentRouting, sets the fields
 * of disabled features to zero, and then fills in the department according to the active
 * department mode. When the request names no assignee, the auto-assignment repository picks one
 * and that user then goes through the out-of-office check. When the request does name an assignee,
 * only that user is checked for out-of-office rerouting. Exceptions are logged and returned as an
 * Error info on the response instead of being rethrown.
 */
using AutoMapper;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.AutoAssignment.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.OutOfOffice.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Automation.AutoAssignment;
using Obverel.Domain.Models.Department;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Issue.Create;
using Obverel.Domain.Models.User;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.Create;

/// <summary>
/// Service to evaluate an incoming issue request in light of auto-assignment, auto-routing, and agent out of office
/// to determine who best to assign the incoming issue to.
/// </summary>
public class IssueAssignmentRoutingInteractor : IIssueAssignmentRoutingInteractor
{
    private readonly ILogger<IssueAssignmentRoutingInteractor> _logger;
    private readonly IApplicationParameterInteractor _parameterInteractor;
    private readonly IAutoAssignmentRepository _autoAssignmentRepository;
    private readonly IOutOfOfficeRepository _outOfOfficeRepository;
    private readonly IDepartmentRepository _departmentRepository;
    private readonly IMapper _mapper;

    /// <summary>Constructor</summary>
    /// <param name="logger">log</param>
    /// <param name="parameterInteractor">application parameters and feature state service</param>
    /// <param name="autoAssignmentRepository">repository for auto-assignment and auto-routing</param>
    /// <param name="outOfOfficeRepository">repository for agent out of office and routing</param>
    /// <param name="departmentRepository">repository for department lookup</param>
    /// <param name="mapper">automapper</param>
    public IssueAssignmentRoutingInteractor(ILogger<IssueAssignmentRoutingInteractor> logger,
        IApplicationParameterInteractor parameterInteractor,
        IAutoAssignmentRepository autoAssignmentRepository,
        IOutOfOfficeRepository outOfOfficeRepository,
        IDepartmentRepository departmentRepository,
        IMapper mapper)
    {
        _logger = logger;
        _parameterInteractor = parameterInteractor;
        _autoAssignmentRepository = autoAssignmentRepository;
        _outOfOfficeRepository = outOfOfficeRepository;
        _departmentRepository = departmentRepository;
        _mapper = mapper;
    }

    /// <inheritdoc />
    public async Task<ServiceLayerResponse<ReferencedUser>> GetUserToAssign(CreateIssue request, IUserIds initiatingUser)
    {
        // Every early exit returns this response with an Error info and no data set.
        var response = new ServiceLayerResponse<ReferencedUser>();

        if (request == null)
        {
            return response.AddInfo<Error>("Request is null");
        }

        try
        {
            var state = await _parameterInteractor.GetApplicationFeatureState();

            if (state == null)
            {
                return response.AddInfo<Error>("Feature state is null");
            }

            // The mapped check carries FieldsToCheck, the values the auto-assignment lookup is
            // matched against, and the next steps change this object in place.
            var assignmentCheck = _mapper.Map<CheckIssueAssignmentRouting>(request);

            if (assignmentCheck == null)
            {
                return response.AddInfo<Error>("Assignment check is null");
            }

            if (request.SubmittedDate == null)
            {
                // A missing submitted date is filled with the local time so that the check always
                // has a date, and only the mapped check gets it because the request itself is not
                // touched.
                assignmentCheck.FieldsToCheck.SubmittedDate = DateTime.Now;
            }

            // Both helpers change and return the same instance, so the department step sees the
            // culled fields.
            var checkWithCulledProperties = CullFieldsForDisabledFeatures(assignmentCheck, state);

            var checkWithDepartment = await CheckDepartmentConfiguration(checkWithCulledProperties, state, request);

            // An assignee with a null Iid or an Iid of zero or less counts as unassigned. For
            // example, Iid 0 takes the auto-assignment path, while Iid 42 keeps user 42 unless
            // their out-of-office routing points elsewhere.
            if (request.AssignedTo == null || request.AssignedTo.Iid == null || request.AssignedTo?.Iid <= 0)
            {
                response = response.SetData(await DoAutoAssignIncludingOutOfOfficeCheck(checkWithDepartment));
            }
            else
            {
                response = response.SetData(await DoOnlyOutOfOfficeCheck(request.AssignedTo));
            }
        }
        catch (Exception ex)
        {
            // The caller receives only the generic message below, and the exception details go to
            // the log.
            _logger.LogError(ex, "A problem occurred while determining issue assignment routing for issue");
            return response.AddInfo<Error>("A problem occurred while determining issue assignment routing");
        }

        return response;
    }

    /// <summary>
    /// Sets the field of each disabled feature to 0 so it carries no value into the auto-assignment
    /// check, and enabled fields keep their mapped values.
    /// </summary>
    private CheckIssueAssignmentRouting CullFieldsForDisabledFeatures(CheckIssueAssignmentRouting request, ApplicationFeatureState featureState)
    {
        if (!featureState.IsClassesEnabled)
        {
            request.FieldsToCheck.ClassID = 0;
        }
        if (!featureState.IsProjectsEnabled)
        {
            request.FieldsToCheck.ProjectID = 0;
        }
        if (!featureState.IsLocationsEnabled)
        {
            request.FieldsToCheck.LocationIid = 0;
        }
        if (!featureState.IsSubTypes1Enabled)
        {
            request.FieldsToCheck.SubTypeID1 = 0;
        }
        if (!featureState.IsSubTypes2Enabled)
        {
            request.FieldsToCheck.SubTypeID2 = 0;
        }
        if (!featureState.IsSubTypes3Enabled)
        {
            request.FieldsToCheck.SubTypeID3 = 0;
        }
        if (!featureState.IsSubTypes4Enabled)
        {
            request.FieldsToCheck.SubTypeID4 = 0;
        }

        return request;
    }

    /// <summary>
    /// The department modes are tried in order. If departments are off, the DepartmentID is 0.
    /// Otherwise, if responsible departments are enabled, it is the request's
    /// ResponsibleDepartmentIid or 0. Otherwise, if the department is based on the submitter, it
    /// comes from the submitter's Iid. In the last case it comes from the assigned user's Iid.
    /// </summary>
    private async Task<CheckIssueAssignmentRouting> CheckDepartmentConfiguration(CheckIssueAssignmentRouting request, ApplicationFeatureState featureState, CreateIssue issueRequest)
    {
        if (!featureState.IsDepartmentsEnabled)
        {
            request.FieldsToCheck.DepartmentID = 0;
        }
        else if (featureState.IsResponsibleDepartmentEnabled)
        {
            request.FieldsToCheck.DepartmentID = issueRequest.ResponsibleDepartmentIid ?? 0;
        }
        else if (featureState.IsDepartmentBasedOnSubmitter)
        {
            // A missing submitter puts 0 in the filter, and a null or empty search result leaves
            // DepartmentID at 0.
            var submitterDepartments = await _departmentRepository.Search(new DepartmentFilter { Id = (IntFilter)(issueRequest.SubmittedBy?.Iid).GetValueOrDefault() });

            request.FieldsToCheck.DepartmentID = submitterDepartments?.Items?.FirstOrDefault()?.Iid ?? 0;
        }
        else
        {
            // This branch also runs when the request has no assignee, which puts 0 in the filter,
            // and a null or empty result gives DepartmentID 0.
            var assignedToDepartments = await _departmentRepository.Search(new DepartmentFilter { Id = (IntFilter)(issueRequest.AssignedTo?.Iid).GetValueOrDefault() });

            request.FieldsToCheck.DepartmentID = assignedToDepartments?.Items?.FirstOrDefault()?.Iid ?? 0;
        }

        return request;
    }

    /// <summary>
    /// If no auto-assignment result has a user with a positive Iid, an empty ReferencedUser is
    /// returned, so the response data is set but names no one.
    /// </summary>
    private async Task<ReferencedUser> DoAutoAssignIncludingOutOfOfficeCheck(CheckIssueAssignmentRouting assignmentCheck)
    {
        var autoAssignmentResult = await _autoAssignmentRepository.CheckAutoAssignment(assignmentCheck.FieldsToCheck);

        if (autoAssignmentResult?.AssignedTo != null && autoAssignmentResult.AssignedTo?.Iid > 0)
        {
            return await DoOnlyOutOfOfficeCheck(autoAssignmentResult.AssignedTo);
        }

        return new ReferencedUser();
    }

    private async Task<ReferencedUser> DoOnlyOutOfOfficeCheck(ReferencedUser userToCheck)
    {
        // The lookup is keyed by the user's Id, while the positivity checks use Iid.
        var outOfOfficeRoutingResult = await _outOfOfficeRepository.GetOutOfOfficeRouting(userToCheck?.Id);

        // Rerouting applies only when the route target has a positive Iid, and otherwise the user
        // that was passed in is returned unchanged.
        if (outOfOfficeRoutingResult?.RouteAssignmentTo != null && outOfOfficeRoutingResult.RouteAssignmentTo?.Iid > 0)
        {
            return outOfOfficeRoutingResult.RouteAssignmentTo;
        }

        return userToCheck;
    }

}
