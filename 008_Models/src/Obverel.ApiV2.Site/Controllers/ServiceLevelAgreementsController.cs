/*
 * Serves HTTP create, read, search, update and delete endpoints for service level agreements.
 * Every action follows the same path: it builds a user-ids object from the caller's user id, maps
 * the request into a domain model with AutoMapper, and calls one interactor method. It then maps
 * the returned data back to a DTO and wraps it, along with the interactor's information messages,
 * through the response builder. List reads also pass paging information and build a paged result.
 * The by-IID read reuses the search method with a hand-built filter instead of a separate lookup.
 */
using AutoMapper;
using Obverel.ApiV2.Core.Authentication;
using Obverel.ApiV2.Site.Extensions.Attributes;
using Obverel.ApiV2.Site.Models;
using Obverel.ApiV2.Site.Models.DTO.ServiceLevelAgreements;
using Obverel.ApiV2.Site.Models.Interfaces;
using Obverel.Domain.Business.SLA.Interfaces;
using Obverel.Domain.Business.Users;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.SLA.ServiceLevelAgreements;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Controllers;

/// <summary>
/// Controller that facilitates CRUD operations for service level agreements.
/// </summary>
[SwaggerTag]
[ApiController]
[Route("[controller]")]
public class ServiceLevelAgreementsController : Controller
{
	/// <summary>
	/// Used in both directions: request DTOs are mapped into domain filters or commands, and domain
	/// results are mapped back into ServiceLevelAgreementDTO before the response is built.
	/// </summary>
	private readonly IMapper _mapper;
	private readonly IServiceLevelAgreementInteractor _serviceLevelAgreementInteractor;
	/// <summary>
	/// Turns the DTO and the interactor's information into the IActionResult; the ForRead,
	/// ForCreate, ForUpdate or ForDelete choice differs per action.
	/// </summary>
	private readonly IApiResponseBuilder _responseBuilder;
	private readonly IUserIdsFactory _userIdsFactory;

	/// <summary>
	/// Constructor for the <see cref="ServiceLevelAgreementsController"/> class.
	/// </summary>
	/// <param name="mapper"></param>
	/// <param name="serviceLevelAgreementInteractor"></param>
	/// <param name="responseBuilder"></param>
	/// <param name="userIdsFactory"></param>
	public ServiceLevelAgreementsController(IMapper mapper,
		IServiceLevelAgreementInteractor serviceLevelAgreementInteractor,
		IApiResponseBuilder responseBuilder,
		IUserIdsFactory userIdsFactory)
	{
		// The controller keeps no state of its own besides these four injected collaborators, so
		// every request reads only its own arguments and the current user.
		_mapper = mapper;
		_serviceLevelAgreementInteractor = serviceLevelAgreementInteractor;
		_responseBuilder = responseBuilder;
		_userIdsFactory = userIdsFactory;
	}

	#region Public Methods

	/// <summary>
	/// Gets all service level agreements.
	/// </summary>
	/// <param name="serviceLevelAgreementFilter">The filter to apply to the search.</param>
	/// <returns>A list of <see cref="ServiceLevelAgreementDTO"/>.</returns>
	[HttpGet]
	[BlockWhenNotInDevelopment]
	[SwaggerOperation(Summary = "Get all service level agreements", OperationId = "GetServiceLevelAgreements")]
	[SwaggerResponse(200, "Successfully retrieved service level agreements.", typeof(PagedServiceLevelAgreementResponse))]
	[SwaggerUnauthorized]
	[SwaggerValidationError]
	[SwaggerUnauthenticated]
	public async Task<IActionResult> Get([FromQuery, SwaggerParameter("Specify paging and sorting behavior.")] SlaPageAndSortDTO serviceLevelAgreementFilter)
	{
		// Each action builds user ids afresh from the current principal and passes them to the
		// interactor alongside the filter or command.
		var userIds = _userIdsFactory.Create(User.GetCurrentUserId());

		// The query-string paging and sorting DTO is mapped into the same root filter type the
		// POST Search action builds, so both list endpoints go through one interactor Search call.
		ServiceLevelAgreementRootFilter filter = _mapper.Map<ServiceLevelAgreementRootFilter>(serviceLevelAgreementFilter);
		var serviceLayerResponse = await _serviceLevelAgreementInteractor.Search(filter, userIds);
		// The whole Data collection is mapped at once; the paging information stays on the
		// interactor response and is attached separately below.
		var slaDTOs = _mapper.Map<IEnumerable<ServiceLevelAgreementDTO>>(serviceLayerResponse.Data);

		// The paged result carries the interactor's PagingInformation next to the mapped list,
		// unlike the single-item actions, which call BuildResult.
		return _responseBuilder.ForRead<IEnumerable<ServiceLevelAgreementDTO>>()
			.AddData(slaDTOs)
			.AddInformation(serviceLayerResponse.Information)
			.AddPaginationData(serviceLayerResponse.PagingInformation)
			.BuildPagedResult();
	}

	/// <summary>
	/// Gets a service level agreement by IID.
	/// </summary>
	/// <param name="iid">The IID of the service level agreement to retrieve.</param>
	/// <returns>The corresponding <see cref="ServiceLevelAgreementDTO"/>.</returns>
	[HttpGet("{iid}")]
	[BlockWhenNotInDevelopment]
	[SwaggerOperation(Summary = "Get a service level agreement by IID", OperationId = "GetServiceLevelAgreement")]
	[SwaggerResponse(200, "Successfully retrieved the service level agreement.", typeof(SingleServiceLevelAgreementResponse))]
	[SwaggerUnauthorized]
	[SwaggerValidationError]
	[SwaggerUnauthenticated]
	public async Task<IActionResult> GetByIid([FromRoute, SwaggerParameter("The IID of the service level agreement to retrieve.")] int iid)
	{
		var userIds = _userIdsFactory.Create(User.GetCurrentUserId());

		// Rather than mapping a DTO, the filter is built by hand: an exact integer match on Id
		// with the route value as the only entry, on page 1. For example, GET
		// ServiceLevelAgreements/42 yields Values [42], so at most the matching record should come
		// back on the first page.
		ServiceLevelAgreementRootFilter filter = new()
		{
			PageNumber = 1,
			Filter = new()
			{
				Id = new()
				{
					Type = Domain.Models.Filters.FieldFilters.IntMatchType.Exact,
					Values = [iid]
				}
			}
		};

		var serviceLayerResponse = await _serviceLevelAgreementInteractor.Search(filter, userIds);
		// Only the first item of the search result is used; when nothing matches, FirstOrDefault
		// yields null, and that null is what gets mapped and handed to the response builder.
		var slaDTO = _mapper.Map<ServiceLevelAgreementDTO>(serviceLayerResponse.Data.FirstOrDefault());

		return _responseBuilder.ForRead<ServiceLevelAgreementDTO>()
			.AddData(slaDTO)
			.AddInformation(serviceLayerResponse.Information)
			.BuildResult();
	}

	/// <summary>
	/// Searches for service level agreements based on the provided filter.
	/// </summary>
	/// <param name="filter">The filter to apply to the search.</param>
	/// <returns>A list of <see cref="ServiceLevelAgreementDTO"/>.</returns>
	[HttpPost("Search")]
	[BlockWhenNotInDevelopment]
	[SwaggerOperation(Summary = "Search for service level agreements using a ServiceLevelAgreementFilter", OperationId = "SearchForServiceLevelAgreements")]
	[SwaggerResponse(200, "Successfully retrieved service level agreements.", typeof(PagedServiceLevelAgreementResponse))]
	[SwaggerUnauthorized]
	[SwaggerValidationError]
	[SwaggerUnauthenticated]
	public async Task<IActionResult> Search([FromBody, SwaggerParameter(Required = true, Description = "The filter to apply to the search.")] AdvancedSlaFilterDTO filter)
	{
		var userIds = _userIdsFactory.Create(User.GetCurrentUserId());

		// The body filter holds the full filter structure, whereas Get receives only paging and
		// sorting from the query string; both end up as a ServiceLevelAgreementRootFilter.
		ServiceLevelAgreementRootFilter serviceLevelAgreementFilter = _mapper.Map<ServiceLevelAgreementRootFilter>(filter);
		var serviceLayerResponse = await _serviceLevelAgreementInteractor.Search(serviceLevelAgreementFilter, userIds);
		// Same mapping and paged response shape as Get, so clients of either list endpoint receive
		// one response format.
		var slaDTO = _mapper.Map<IEnumerable<ServiceLevelAgreementDTO>>(serviceLayerResponse.Data);

		return _responseBuilder.ForRead<IEnumerable<ServiceLevelAgreementDTO>>()
			.AddData(slaDTO)
			.AddInformation(serviceLayerResponse.Information)
			.AddPaginationData(serviceLayerResponse.PagingInformation)
			.BuildPagedResult();
	}

	/// <summary>
	/// Creates a service level agreement.
	/// </summary>
	/// <param name="serviceLevelAgreement">The service level agreement to create.</param>
	/// <returns>The created <see cref="ServiceLevelAgreementDTO"/>.</returns>
	[HttpPost]
	[BlockWhenNotInDevelopment]
	[SwaggerOperation(Summary = "Create a service level agreement", OperationId = "CreateServiceLevelAgreement")]
	[SwaggerResponse(200, "Successfully created the service level agreement.", typeof(CreateServiceLevelAgreementResponse))]
	[SwaggerUnauthorized]
	[SwaggerValidationError]
	[SwaggerUnauthenticated]
	public async Task<IActionResult> Create([FromBody, SwaggerRequestBody(Description = "Define the service level agreement to create.", Required = true)] CreateServiceLevelAgreementDTO serviceLevelAgreement)
	{
		var userIds = _userIdsFactory.Create(User.GetCurrentUserId());

		// The create DTO is mapped into a CreateServiceLevelAgreement command; the interactor's
		// response Data is the stored record, which is mapped back for the reply.
		var createServiceLevelAgreement = _mapper.Map<CreateServiceLevelAgreement>(serviceLevelAgreement);
		var serviceLayerResponse = await _serviceLevelAgreementInteractor.Create(createServiceLevelAgreement, userIds);
		var createdServiceLevelAgreement = _mapper.Map<ServiceLevelAgreementDTO>(serviceLayerResponse.Data);

		// ForCreate is chosen here so the builder can shape the reply as a creation result rather
		// than a read.
		return _responseBuilder.ForCreate<ServiceLevelAgreementDTO>()
			.AddData(createdServiceLevelAgreement)
			.AddInformation(serviceLayerResponse.Information)
			.BuildResult();
	}

	/// <summary>
	/// Updates a service level agreement.
	/// </summary>
	/// <param name="iid">The IID of the service level agreement to update.</param>
	/// <param name="serviceLevelAgreement">The updated service level agreement.</param>
	/// <returns>The updated <see cref="ServiceLevelAgreementDTO"/>.</returns>
	[HttpPut("{iid}")]
	[BlockWhenNotInDevelopment]
	[SwaggerOperation(Summary = "Update a service level agreement", OperationId = "UpdateServiceLevelAgreement")]
	[SwaggerResponse(200, "Successfully updated the service level agreement.", typeof(UpdateServiceLevelAgreementResponse))]
	[SwaggerUnauthorized]
	[SwaggerValidationError]
	[SwaggerNotFound]
	[SwaggerUnauthenticated]
	public async Task<IActionResult> Update([FromRoute] int iid, [FromBody] UpdateServiceLevelAgreementDTO serviceLevelAgreement)
	{
		var userIds = _userIdsFactory.Create(User.GetCurrentUserId());

		// Map produces a new UpdateServiceLevelAgreement, so the route id has to be assigned after
		// this call or it would not be on the object sent to the interactor.
		var updateServiceLevelAgreement = _mapper.Map<UpdateServiceLevelAgreement>(serviceLevelAgreement);
		// The route value overrides whatever Id the mapping produced, so for PUT
		// ServiceLevelAgreements/7 the update targets 7 even if the body implies another id.
		updateServiceLevelAgreement.Id = iid;
		
		var serviceLayerResponse = await _serviceLevelAgreementInteractor.Update(updateServiceLevelAgreement, userIds);
		// The reply carries the agreement as returned by the interactor after the update, not the
		// request body echoed back.
		var updatedServiceLevelAgreement = _mapper.Map<ServiceLevelAgreementDTO>(serviceLayerResponse.Data);

		return _responseBuilder.ForUpdate<ServiceLevelAgreementDTO>()
			.AddData(updatedServiceLevelAgreement)
			.AddInformation(serviceLayerResponse.Information)
			.BuildResult();
	}

	/// <summary>
	/// Deletes a service level agreement.
	/// </summary>
	/// <param name="iid">The IID of the service level agreement to delete.</param>
	/// <returns>The IID of the deleted service level agreement.</returns>
	[HttpDelete("{iid}")]
	[BlockWhenNotInDevelopment]
	[SwaggerOperation(Summary = "Delete a service level agreement", OperationId = "DeleteServiceLevelAgreement")]
	[SwaggerResponse(200, "Successfully deleted the service level agreement.", typeof(DeleteServiceLevelAgreementResponse))]
	[SwaggerUnauthorized]
	[SwaggerValidationError]
	[SwaggerNotFound]
	[SwaggerUnauthenticated]
	public async Task<IActionResult> Delete([FromRoute] int iid)
	{
		var userIds = _userIdsFactory.Create(User.GetCurrentUserId());

		// Only the Information of this response is used; its Data is not read.
		var serviceLayerResponse = await _serviceLevelAgreementInteractor.Delete(iid, userIds);
		
		// The reply's data is the route iid itself, so the deleted id is echoed back whatever the
		// interactor returned as data.
		return _responseBuilder.ForDelete<int>()
			.AddData(iid)
			.AddInformation(serviceLayerResponse.Information)
			.BuildResult();
	}
	#endregion
}
