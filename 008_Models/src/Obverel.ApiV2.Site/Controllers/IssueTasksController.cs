/*
 * Exposes HTTP endpoints for searching, creating and deleting tasks under one issue, addressed by
 * the issue number in the route. Each action turns the current user's id into a user-ids object
 * and maps the incoming DTO to a domain model with AutoMapper. It passes both to the matching
 * interactor, maps the domain result back to IssueTaskDTO, and wraps the data, information
 * messages and, for search, paging data through the response builder. The issue number always
 * comes from the route: search and delete pass it as a separate argument, and create writes it
 * into the body DTO. Nothing is kept between requests beyond the injected services.
 */
using AutoMapper;
using Obverel.ApiV2.Core.Authentication;
using Obverel.ApiV2.Site;
using Obverel.ApiV2.Site.Extensions.Attributes;
using Obverel.ApiV2.Site.Models;
using Obverel.ApiV2.Site.Models.DTO.Issues.Tasks;
using Obverel.ApiV2.Site.Models.Interfaces;
using Obverel.Domain.Business.Issues.Tasks.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Models.Issue.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Threading.Tasks;

namespace Obverel.ApiV2.Site.Controllers
{
    /// <summary>
    /// Issue Tasks.
    /// </summary>
    [SwaggerTag]
    [ApiController]
    [Route("/Issues/{issueIid:int}/Tasks")]
    public class IssueTasksController : ControllerBase
    {
        /// <summary>
        /// Services supplied through the constructor; the mapper converts API DTOs to domain models
        /// and back, and the response builder turns interactor results into the IActionResult.
        /// </summary>
        private readonly IMapper _mapper;
        private readonly IApiResponseBuilder _responseBuilder;
        private readonly IIssueTasksSearchInteractor _issueTasksSearchInteractor;

        /// <summary>
        /// One interactor per write operation; reads go through the search interactor above.
        /// </summary>
        private readonly ICreateIssueTaskInteractor _createIssueTaskInteractor;
        private readonly IDeleteIssueTaskInteractor _deleteIssueTaskInteractor;
        private readonly IUserIdsFactory _userIdsFactory;

        public IssueTasksController(IMapper mapper, IApiResponseBuilder responseBuilder, IIssueTasksSearchInteractor issueTasksSearchInteractor, IUserIdsFactory userIdsFactory, ICreateIssueTaskInteractor createIssueTaskInteractor, IDeleteIssueTaskInteractor deleteIssueTaskInteractor)
        {
            _mapper = mapper;
            _responseBuilder = responseBuilder;
            _issueTasksSearchInteractor = issueTasksSearchInteractor;
            _userIdsFactory = userIdsFactory;

            _createIssueTaskInteractor = createIssueTaskInteractor;
            _deleteIssueTaskInteractor = deleteIssueTaskInteractor;
        }

        /// <summary>
        /// Search for tasks using a search filter.
        /// </summary>
        [HttpPost("Search")]
        [SwaggerOperation(Summary = "Search for tasks on an issue using an IssueTasksFilter", OperationId = "SearchForIssueTasks")]
        [SwaggerResponse(200, "Successfully retrieved issue tasks.", typeof(PagedIssueTaskResponse))]
        [SwaggerUnauthorized, SwaggerValidationError, SwaggerUnauthenticated]
        public async Task<IActionResult> Search(int issueIid, [FromBody][SwaggerRequestBody(Required = true, Description = "Specify filtering, paging, and sorting behavior.")] AdvancedIssueTaskFilterDTO issueTasksFilter)
        {
            // The caller's identity is resolved on each request and travels with the filter into
            // the interactor.
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
            var mappedDomainFilter = _mapper.Map<Domain.Models.Issue.Tasks.IssueTaskRootFilter>(issueTasksFilter);
            // The issue number is not taken from the body filter but from the route, e.g. POST
            // /Issues/12/Tasks/Search passes 12 alongside the mapped filter.
            var response = await _issueTasksSearchInteractor.Search(issueIid, mappedDomainFilter, userIds);
            var mappedIssues = _mapper.Map<IEnumerable<IssueTaskDTO>>(response.Data);

            // Paging data from the interactor is attached and BuildPagedResult is used, so the
            // client receives page information with the list.
            return _responseBuilder
                .ForRead<IEnumerable<IssueTaskDTO>>()
                .AddData(mappedIssues)
                .AddInformation(response.Information)
                .AddPaginationData(response.PagingInformation)
                .BuildPagedResult();
        }

        /// <summary>
        /// Create an Issue Task.
        /// </summary>
        [HttpPost("Create")]
        [SwaggerOperation(Summary = "Create an Issue Task using a CreateIssueTask", OperationId = "CreateIssueTask")]
        [SwaggerResponse(201, "Successfully created issue task.", typeof(CreateIssueTaskResponse))]
        [SwaggerUnauthorized, SwaggerValidationError, SwaggerUnauthenticated]
        public async Task<IActionResult> Create([FromRoute] int issueIid, [FromBody][SwaggerRequestBody(Required = true, Description = "Define the issue task to create.")] CreateIssueTaskDTO createIssueTaskDTO)
        {
            // The route value overwrites any IssueNumber sent in the body, and it is set before
            // the AutoMapper call so the domain object is built from the route's issue number; for
            // POST /Issues/12/Tasks/Create with a body carrying 40, the DTO ends with 12.
            createIssueTaskDTO.IssueNumber = issueIid;


            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
            var mappedDomainCreateIssueTask = _mapper.Map<CreateIssueTask>(createIssueTaskDTO);

            var response = await _createIssueTaskInteractor.Create(mappedDomainCreateIssueTask, userIds);
            var mappedIssueTask = _mapper.Map<IssueTaskDTO>(response.Data);

            return _responseBuilder.ForCreate<IssueTaskDTO>()
                .AddData(mappedIssueTask)
                .AddInformation(response.Information)
                .BuildResult();
        }


        /// <summary>
        /// Delete a Issue Task.
        /// </summary>
        [HttpDelete("{iid}")]
        [BlockWhenNotInDevelopment]
        [SwaggerOperation(Summary = "Delete an Issue Task", OperationId = "DeleteIssueTask")]
        [SwaggerResponse(200, "Delete was successful.", typeof(DeleteIssueTaskResponse))]
        [SwaggerUnauthorized, SwaggerUnauthenticated, SwaggerValidationError, SwaggerNotFound]
        public async Task<IActionResult> Delete([FromRoute] int issueIid, [FromRoute] int iid)
        {
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
            // The task's iid comes first and the issue number second; swapping them would target a
            // different task.
            var response = await _deleteIssueTaskInteractor.Delete(iid, issueIid, userIds);

            // The returned data is the iid from the route, not a value from the interactor, so the
            // response echoes what was requested.
            return _responseBuilder.ForDelete<int>().AddData(iid).AddInformation(response.Information).BuildResult();
        }


    }
}
