/*
 * Serves HTTP endpoints that list, fetch, search, create, update and delete classes. Each action
 * maps its request DTO to a domain model with AutoMapper, calls the class interactor with caller
 * ids built from the authenticated user, and maps the returned data back to ClassDTO. The response
 * builder then wraps that data with the interactor's information messages. The list and search
 * actions also attach paging data and build a paged result. The controller keeps no state between
 * requests beyond its injected collaborators.
 */
using AutoMapper;
using Obverel.ApiV2.Core.Authentication;
using Obverel.ApiV2.Site.Extensions.Attributes;
using Obverel.ApiV2.Site.Models;
using Obverel.ApiV2.Site.Models.Interfaces;
using Obverel.ApiV2.Site.Models.DTO.Classes;
using Obverel.Domain.Business.Classes.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Models.Classes;
using Obverel.Domain.Models.Filters.FieldFilters;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Controllers
{
    [SwaggerTag]
    [ApiController]
    [Route("[controller]")]
    public class ClassesController : Controller
    {
        private readonly IMapper _mapper;
        private readonly IClassInteractor _classInteractor;
        private readonly IApiResponseBuilder _responseBuilder;
        /// <summary>
        /// Turns the current user's id into the caller context that every interactor call in this
        /// controller receives.
        /// </summary>
        private readonly IUserIdsFactory _userIdsFactory;

        public ClassesController(IMapper mapper, IClassInteractor classInteractor, IApiResponseBuilder responseBuilder, IUserIdsFactory userIdsFactory)
        {
            _mapper = mapper;
            _classInteractor = classInteractor;
            _responseBuilder = responseBuilder;
            _userIdsFactory = userIdsFactory;
        }

        /// <summary>
        /// Binds paging and sorting from the query string and maps them into the same
        /// ClassRootFilter that Search uses, so both actions share one interactor path and one
        /// response shape.
        /// </summary>
        [HttpGet]
        [SwaggerOperation(Summary = "Get all Classes", OperationId = "GetClasses")]
        [SwaggerResponse(StatusCodes.Status200OK, "Successfully retrieved classes.", typeof(PagedClassResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> Get([FromQuery, SwaggerParameter("Specify paging and sorting behavior.")] ClassPageAndSortDTO classFilter)
        {
            var filter = _mapper.Map<ClassRootFilter>(classFilter);

            // The caller ids are rebuilt from User on each request, so the interactor always sees
            // the identity of the request being served.
            var serviceResponse = await _classInteractor.Search(filter, _userIdsFactory.Create(User.GetCurrentUserId()));
            var classDTO = _mapper.Map<IEnumerable<ClassDTO>>(serviceResponse.Data);

            // Paging information comes straight from the interactor's response, and
            // BuildPagedResult is used here instead of BuildResult so that it reaches the client.
            return _responseBuilder
                .ForRead<IEnumerable<ClassDTO>>()
                .AddData(classDTO)
                .AddInformation(serviceResponse.Information)
                .AddPaginationData(serviceResponse.PagingInformation)
                .BuildPagedResult();
        }

        [HttpGet("{iid}")]
        [SwaggerOperation(Summary = "Get a class by IID", OperationId = "GetClass")]
        [SwaggerResponse(StatusCodes.Status200OK, "Successfully retrieved the class.", typeof(SingleClassResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerNotFound]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> GetByIid([FromRoute, SwaggerParameter("IID of the class to retrieve.")] int iid)
        {
            // Fetching by IID is expressed as a search: an Id equality filter holding the single
            // value iid, on page 1. For example, iid 42 becomes Id Equals [42], so at most the
            // first page is searched for that one id.
            var filter = new ClassRootFilter
            {
                PageNumber = 1,
                Filter = new ClassFilter
                {
                    Id = new IntFilter
                    {
                        Type = IntMatchType.Equals,
                        Values = [iid]
                    }
                }
            };

            var serviceResponse = await _classInteractor.Search(filter, _userIdsFactory.Create(User.GetCurrentUserId()));
            // When the search returns null or no items, null is passed to the builder instead of
            // mapping an empty sequence. Otherwise only the first match is mapped, and any further
            // items are ignored.
            var classDTO = serviceResponse.Data.IsNullOrEmpty() ? null : _mapper.Map<ClassDTO>(serviceResponse.Data.FirstOrDefault());

            return _responseBuilder
                .ForRead<ClassDTO>()
                .AddData(classDTO)
                .AddInformation(serviceResponse.Information)
                .BuildResult();
        }

        /// <summary>
        /// Uses POST with a body so that the full ClassFilterDTO, covering filtering, paging and
        /// sorting, can be sent rather than query parameters. From the mapping step on, it follows
        /// the same steps as Get.
        /// </summary>
        [HttpPost("Search")]
        [SwaggerOperation(Summary = "Search for classes using a ClassFilter", OperationId = "SearchForClasses")]
        [SwaggerResponse(StatusCodes.Status200OK, "Successfully retrieved classes.", typeof(PagedClassResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> Search([FromBody, SwaggerRequestBody("Specify filtering, paging, and sorting behavior.", Required = true)] ClassFilterDTO classFilter)
        {
            var filter = _mapper.Map<ClassRootFilter>(classFilter);

            var serviceResponse = await _classInteractor.Search(filter, _userIdsFactory.Create(User.GetCurrentUserId()));
            var classDTO = _mapper.Map<IEnumerable<ClassDTO>>(serviceResponse.Data);

            return _responseBuilder
                .ForRead<IEnumerable<ClassDTO>>()
                .AddData(classDTO)
                .AddInformation(serviceResponse.Information)
                .AddPaginationData(serviceResponse.PagingInformation)
                .BuildPagedResult();
        }

        [HttpPost]
        [SwaggerOperation(Summary = "Create a class", OperationId = "CreateClass")]
        [SwaggerResponse(StatusCodes.Status201Created, "Successfully created a class.", typeof(CreateClassResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> Create([FromBody, SwaggerRequestBody("Define the class to create.", Required = true)] CreateClassDTO createClassDTO)
        {
            // The DTO is mapped to the domain CreateClass model before the call, so the interactor
            // never receives the API-level type.
            var createClass = _mapper.Map<CreateClass>(createClassDTO);

            var serviceResponse = await _classInteractor.Create(createClass, _userIdsFactory.Create(User.GetCurrentUserId()));

            return _responseBuilder
                .ForCreate<ClassDTO>()
                .AddData(_mapper.Map<ClassDTO>(serviceResponse.Data))
                .AddInformation(serviceResponse.Information)
                .BuildResult();
        }

        [HttpPut("{iid}")]
        [SwaggerOperation(Summary = "Update a class", OperationId = "UpdateClass")]
        [SwaggerResponse(StatusCodes.Status201Created, "Successfully updated a class.", typeof(UpdateClassResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerNotFound]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> Update([FromRoute, SwaggerParameter("IID of the class to update.", Required = true)] int iid, [FromBody, SwaggerRequestBody("Define the desired state of the class.", Required = true)] UpdateClassDTO updateClassDTO)
        {
            var updateClass = _mapper.Map<UpdateClass>(updateClassDTO);
            // Set after mapping so the route iid wins over any Id the mapper may have filled from
            // the body.
            updateClass.Id = iid;

            var serviceResponse = await _classInteractor.Update(updateClass, _userIdsFactory.Create(User.GetCurrentUserId()));

            return _responseBuilder
                .ForUpdate<ClassDTO>()
                .AddData(_mapper.Map<ClassDTO>(serviceResponse.Data))
                .AddInformation(serviceResponse.Information)
                .BuildResult();
        }

        [BlockWhenNotInDevelopment]
        [HttpDelete("{iid}")]
        [SwaggerOperation(Summary = "Delete a class", OperationId = "DeleteClass")]
        [SwaggerResponse(StatusCodes.Status200OK, "Delete was successful.", typeof(DeleteClassResponse))]
        [SwaggerUnauthorized]
        [SwaggerUnauthenticated]
        [SwaggerValidationError]
        [SwaggerNotFound]
        public async Task<IActionResult> Delete([FromRoute] int iid)
        {
            // Only Information is read from the interactor's response here. The response data is
            // the requested iid itself, not anything the interactor returned.
            var serviceResponse = await _classInteractor.Delete(iid, _userIdsFactory.Create(User.GetCurrentUserId()));

            return _responseBuilder
                .ForDelete<int>()
                .AddData(iid)
                .AddInformation(serviceResponse.Information)
                .BuildResult();
        }

    }
}
