/*
 * Serves department listing, creation, update, deletion and search over HTTP. Each action builds
 * the caller's user ids from the current user, maps the incoming DTO to a domain request with
 * AutoMapper, and awaits the department interactor with both. It then maps the interactor's data
 * back to DTOs and passes it, with the interactor's information, to a fresh response builder chain
 * that produces the action result. Both read actions, the GET and the POST Search, send a
 * DepartmentFilter to the interactor's Search and add its paging information to a paged result.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using AutoMapper;
using Obverel.ApiV2.Core.Authentication;
using Obverel.ApiV2.Site.Extensions.Attributes;
using Obverel.ApiV2.Site.Models;
using Obverel.ApiV2.Site.Models.DTO.Departments;
using Obverel.ApiV2.Site.Models.Interfaces;
using Obverel.Domain.Business.Departments.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Models.Department;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Controllers
{
    /// <summary>
    /// endpoint for department-related operations
    /// </summary>
    [SwaggerTag]
    [ApiController]
    [Route("[controller]")]
    public class DepartmentsController : Controller
    {
        /// <summary>
        /// Injected services, assigned once in the constructor and only read by the actions
        /// afterwards.
        /// </summary>
        private readonly IMapper _mapper;
        private readonly IDepartmentInteractor _departmentInteractor;
        private readonly IApiResponseBuilder _responseBuilder;
        private readonly IUserIdsFactory _userIdsFactory;

        public DepartmentsController(IMapper mapper, IDepartmentInteractor departmentInteractor, IApiResponseBuilder responseBuilder, IUserIdsFactory userIdsFactory)
        {
            _mapper = mapper;
            _departmentInteractor = departmentInteractor;
            _responseBuilder = responseBuilder;
            _userIdsFactory = userIdsFactory;
        }

        /// <summary>
        ///  retrieves all department
        /// </summary>
        [HttpGet]
        [SwaggerOperation(Summary = "Get all departments", OperationId = "GetDepartments")]
        [SwaggerResponse(200, "Successfully retrieved departments.", typeof(PagedDepartmentResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> Get([FromQuery][SwaggerParameter("Specify paging and sorting behavior.")] DepartmentPageAndSortDTO departmentFilter)
        {
            // The user ids come from the authenticated principal on every request and are passed
            // to each interactor call, so the interactor sees who is asking.
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());

            // The query-string DTO is mapped to the same DepartmentFilter type the Search action
            // builds from its body, so both endpoints share one interactor path and one response
            // shape.
            var filter = _mapper.Map<DepartmentFilter>(departmentFilter);

            var serviceResponse = await _departmentInteractor.Search(filter, userIds);

            // Only the data is mapped to DepartmentDTO here; Information and PagingInformation are
            // handed to the builder unchanged below.
            var result = _mapper.Map<IEnumerable<DepartmentDTO>>(serviceResponse.Data);

            // BuildPagedResult is used instead of BuildResult so that the pagination data added in
            // this chain goes into the response.
            return _responseBuilder
                .ForRead<IEnumerable<DepartmentDTO>>()
                .AddData(result)
                .AddInformation(serviceResponse.Information)
                .AddPaginationData(serviceResponse.PagingInformation)
                .BuildPagedResult();
        }

        /// <summary>
        /// Creates a department from the body DTO and returns the created department, mapped to
        /// DepartmentDTO, through a ForCreate builder.
        /// </summary>
        [HttpPost]
        [SwaggerOperation(Summary = "Create a department", OperationId = "CreateDepartment")]
        [SwaggerResponse(201, "Successfully created the department.", typeof(CreateDepartmentResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> Create([FromBody][SwaggerRequestBody(Description = "The department to create.", Required = true)] CreateDepartmentDTO createDepartmentDTO)
        {
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
            // The body DTO is mapped to the domain CreateDepartment before the interactor sees it,
            // so the interactor never works with API types.
            var createDepartment = _mapper.Map<CreateDepartment>(createDepartmentDTO);
            var serviceResponse = await _departmentInteractor.Create(createDepartment, userIds);

            return _responseBuilder
                .ForCreate<DepartmentDTO>()
                .AddData(_mapper.Map<DepartmentDTO>(serviceResponse.Data))
                .AddInformation(serviceResponse.Information)
                .BuildResult();
        }

        /// <summary>
        /// Replaces a department's state, with the target chosen by the iid route segment.
        /// </summary>
        [HttpPut("{iid}")]
        [SwaggerOperation(Summary = "Update a department", OperationId = "UpdateDepartment")]
        [SwaggerResponse(201, "Successfully updated a department.", typeof(UpdateDepartmentResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerUnauthenticated]
        [SwaggerNotFound]
        public async Task<IActionResult> Update(
            [FromRoute][SwaggerParameter("IID of the deparment to update.", Required = true)] int iid,
            [FromBody][SwaggerRequestBody(Description = "Define the desired state of the department.", Required = true)] UpdateDepartmentDTO updateDepartmentDTO
        )
        {
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
            var updateDepartment = _mapper.Map<UpdateDepartment>(updateDepartmentDTO);
            // The id is set after mapping, so the route iid overrides any Id the mapping produced.
            // For example, PUT /Departments/7 updates id 7 whatever the body says.
            updateDepartment.Id = iid;
            var serviceResponse = await _departmentInteractor.Update(updateDepartment, userIds);

            return _responseBuilder
                .ForUpdate<DepartmentDTO>()
                .AddData(_mapper.Map<DepartmentDTO>(serviceResponse.Data))
                .AddInformation(serviceResponse.Information)
                .BuildResult();

        }

        /// <summary>
        /// Deletes the department with the route iid, with BlockWhenNotInDevelopment applied on top
        /// of the documentation attributes.
        /// </summary>
        [HttpDelete("{iid}")]
        [BlockWhenNotInDevelopment]
        [SwaggerOperation(Summary = "Delete a department", OperationId = "DeleteDepartment")]
        [SwaggerResponse(200, "Delete was successful.", typeof(DeleteDepartmentResponse))]
        [SwaggerUnauthorized]
        [SwaggerUnauthenticated]
        [SwaggerValidationError]
        [SwaggerNotFound]
        public async Task<IActionResult> Delete([FromRoute] int iid)
        {
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());

            var serviceResponse = await _departmentInteractor.Delete(iid, userIds);

            // The response echoes the requested iid as its data, and only Information is taken
            // from the service response.
            return _responseBuilder
                .ForDelete<int>()
                .AddData(iid)
                .AddInformation(serviceResponse.Information)
                .BuildResult();

        }

        /// <summary>
        /// Search for departments using a filter.
        /// </summary>
        /// <param name="departmentFilter">The filter to apply. If this filter is empty then all data will be returned.</param>
		/// <response code="200">OK</response>
        [HttpPost("Search")]
        [SwaggerOperation(Summary = "Search for departments using a DepartmentFilter", OperationId = "SearchForDepartments")]
        [SwaggerResponse(200, "Successfully retrieved departments.", typeof(PagedDepartmentResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> Search([FromBody][SwaggerRequestBody(Description = "Specify filtering, paging, and sorting behavior.", Required = true)] DepartmentFilterDTO departmentFilter)
        {
            // Search takes its filter from the request body rather than the query string and
            // otherwise repeats Get step for step.
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());

            var filter = _mapper.Map<DepartmentFilter>(departmentFilter);

            // The interactor applies the mapped filter, and per the parameter's documentation an
            // empty filter returns all departments.
            var serviceResponse = await _departmentInteractor.Search(filter, userIds);

            var result = _mapper.Map<IEnumerable<DepartmentDTO>>(serviceResponse.Data);

            // As in Get, this builds a paged read result from the mapped DTOs, the interactor's
            // information and its paging data.
            return _responseBuilder
                .ForRead<IEnumerable<DepartmentDTO>>()
                .AddData(result)
                .AddInformation(serviceResponse.Information)
                .AddPaginationData(serviceResponse.PagingInformation)
                .BuildPagedResult();
        }
    }
}
