/*
 * Exposes organization records over HTTP: create, full update, field patch, lookup by IID,
 * listing, filtered search, user defined field definitions, per-organization service contracts and
 * delete. Nearly every action follows the same path. It takes the caller's id from the request
 * principal, maps the incoming DTO to a domain model with AutoMapper, and calls one domain
 * interactor. It then maps the domain result back to DTOs and passes it, with the interactor's
 * Information, to the response builder. Listing, search and contract listing also forward paging
 * information and finish with a paged result. The controller keeps no state beyond its injected
 * services.
 */
using AutoMapper;
using Obverel.ApiV2.Core.Authentication;
using Obverel.ApiV2.Site.Extensions.Attributes;
using Obverel.ApiV2.Site.Models;
using Obverel.ApiV2.Site.Models.DTO.Organizations;
using Obverel.ApiV2.Site.Models.DTO.Organizations.Contracts;
using Obverel.ApiV2.Site.Models.DTO.Organizations.Udfs;
using Obverel.ApiV2.Site.Models.Interfaces;
using Obverel.Domain.Business.Organizations.Contracts.Interfaces;
using Obverel.Domain.Business.Organizations.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.Organization.ServiceContracts;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.UserDefinedFields;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;
using OrganizationFilter = Obverel.Domain.Models.Organization.OrganizationFilter;

namespace Obverel.ApiV2.Site.Controllers;

/// <summary>
/// Routed by controller name, so every action sits under /Organizations; ApiController turns on
/// automatic model-state validation and binding-source inference, and the Swagger attributes on
/// each action describe its documented responses.
/// </summary>
[SwaggerTag]
[ApiController]
[Route("[controller]")]
public class OrganizationsController : ControllerBase
{
    /// <summary>
    /// Serves every read path in this controller (lookup by IID, listing, search and UDF
    /// definitions), while each kind of write goes through its own interactor below.
    /// </summary>
    private readonly IOrganizationInteractor _organizationInteractor;
    private readonly ICreateOrganizationInteractor _createOrganizationInteractor;
    private readonly IUpdateOrganizationInteractor _updateOrganizationInteractor;
    private readonly IDeleteOrganizationInteractor _deleteOrganizationInteractor;
    private readonly IPatchOrganizationInteractor _patchOrganizationInteractor;
    private readonly IListOrganizationContracts _listContractsInteractor;
    /// <summary>
    /// Translates request DTOs into domain models on the way in and domain results back into
    /// response DTOs on the way out.
    /// </summary>
    private readonly IMapper _mapper;
    private readonly IApiResponseBuilder _responseBuilder;
    /// <summary>
    /// Wraps the raw id from User.GetCurrentUserId() into the IUserIds model that all interactor
    /// calls except Delete receive.
    /// </summary>
    private readonly IUserIdsFactory _userIdsFactory;

    /// <summary>
    /// All collaborators are supplied by the dependency injection container and stored without any
    /// checks or transformation.
    /// </summary>
    public OrganizationsController(
        IOrganizationInteractor organizationInteractor,
        ICreateOrganizationInteractor createOrganizationInteractor,
        IUpdateOrganizationInteractor updateOrganizationInteractor,
        IDeleteOrganizationInteractor deleteOrganizationInteractor,
        IPatchOrganizationInteractor patchOrganizationInteractor,
        IListOrganizationContracts listContractsInteractor,
        IMapper mapper,
        IApiResponseBuilder responseBuilder,
        IUserIdsFactory userIdsFactory)
    {
        _organizationInteractor = organizationInteractor;
        _createOrganizationInteractor = createOrganizationInteractor;
        _updateOrganizationInteractor = updateOrganizationInteractor;
        _deleteOrganizationInteractor = deleteOrganizationInteractor;
        _patchOrganizationInteractor = patchOrganizationInteractor;
        _listContractsInteractor = listContractsInteractor;
        _mapper = mapper;
        _responseBuilder = responseBuilder;
        _userIdsFactory = userIdsFactory;
    }

    /// <summary>
    /// Create an organization.
    /// </summary>
    /// <param name="createOrganizationDTO">Define the organization to create.</param>
    /// <returns>The created organization.</returns>
    [HttpPost]
    [SwaggerOperation(Summary = "Create an organization", OperationId = "CreateOrganization")]
    [SwaggerResponse(201, "Successfully created an organization.", typeof(SingleOrganizationResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> CreateOrganization([FromBody, SwaggerRequestBody(Required = true, Description = "Define the organization to create.")] CreateOrganizationDTO createOrganizationDTO)
    {
        // The caller's ids are built before mapping and travel to the interactor alongside the
        // mapped domain model.
        IUserIds userIdsDomainModel = _userIdsFactory.Create(User.GetCurrentUserId());
        CreateOrganization createOrganization = _mapper.Map<CreateOrganization>(createOrganizationDTO);

        // Data holds the organization as it exists after creation, so the response reflects what
        // was stored rather than echoing the request body.
        ServiceLayerResponse<ExistingOrganization> response = await _createOrganizationInteractor.Create(createOrganization, userIdsDomainModel);

        // ForCreate picks the create-shaped response, documented as 201; the stored organization
        // is mapped back to OrganizationDTO and the interactor's messages are attached through
        // AddInformation.
        return _responseBuilder
            .ForCreate<OrganizationDTO>()
            .AddData(_mapper.Map<OrganizationDTO>(response.Data))
            .AddInformation(response.Information)
            .BuildResult();
    }

    /// <summary>
    /// Update an organization.
    /// </summary>
    /// <param name="iid">Iid of the organization to update.</param>
    /// <param name="updateOrganizationDTO">Define the desired state of the organization.</param>
    /// <returns>The updated organization.</returns>
    [HttpPut("{iid}")]
    [SwaggerOperation(Summary = "Update an organization", OperationId = "UpdateOrganization")]
    [SwaggerResponse(200, "Successfully updated the organization.", typeof(SingleOrganizationResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerNotFound]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> UpdateOrganization(
        [FromRoute, SwaggerParameter("Iid of the organization to update", Required = true)] int iid,
        [FromBody, SwaggerRequestBody(Required = true, Description = "Define the desired state of the organization.")] UpdateOrganizationDTO updateOrganizationDTO)
    {
        IUserIds userIdsDomainModel = _userIdsFactory.Create(User.GetCurrentUserId());
        UpdateOrganization updateOrganization = _mapper.Map<UpdateOrganization>(updateOrganizationDTO);
        // Assigned after mapping so the route value always wins: whatever the mapping placed in Id
        // is replaced, e.g. PUT /Organizations/12 updates organization 12 regardless of the body.
        updateOrganization.Id = iid;

        ServiceLayerResponse<ExistingOrganization> response = await _updateOrganizationInteractor.Update(updateOrganization, userIdsDomainModel);

        return _responseBuilder
            .ForUpdate<OrganizationDTO>()
            .AddData(_mapper.Map<OrganizationDTO>(response.Data))
            .AddInformation(response.Information)
            .BuildResult();
    }

    /// <summary>
    /// Update organization fields.
    /// </summary>
    /// <param name="iid">Iid of the organization to update.</param>
    /// <param name="patchOrganizationDTO">Define the desired state of the organization.</param>
    /// <returns>The updated organization.</returns>
    [HttpPatch("{iid}")]
    [SwaggerOperation(Summary = "Update organization fields", OperationId = "PatchOrganization")]
    [SwaggerResponse(200, "Successfully updated the organization.", typeof(SingleOrganizationResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerNotFound]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> PatchOrganization(
        [FromRoute, SwaggerParameter("Iid of the organization to update", Required = true)] int iid,
        [FromBody, SwaggerRequestBody(Required = true, Description = "Define the desired state of the organization.")] IEnumerable<PatchOrganizationDTO> patchOrganizationDTO)
    {
        IUserIds userIdsDomainModel = _userIdsFactory.Create(User.GetCurrentUserId());
        // The body is a list of field operations; each PatchOrganizationDTO maps to one
        // PatchRequest, so an empty array yields an empty request list that the interactor decides
        // how to handle.
        IEnumerable<PatchRequest> patchRequests = _mapper.Map<IEnumerable<PatchRequest>>(patchOrganizationDTO);

        // Unlike Update, the target id is not written onto a mapped model but passed as its own
        // argument next to the patch list.
        ServiceLayerResponse<ExistingOrganization> response = await _patchOrganizationInteractor.Patch(iid, patchRequests, userIdsDomainModel);

        return _responseBuilder
            .ForUpdate<OrganizationDTO>()
            .AddData(_mapper.Map<OrganizationDTO>(response.Data))
            .AddInformation(response.Information)
            .BuildResult();
    }

    /// <summary>
    /// Get an organization by IID.
    /// </summary>
    /// <param name="iid">IID of the organization to retrieve.</param>
    /// <returns>The organization matching the IID provided, null if not found.</returns>
    [HttpGet("{iid}")]
    [SwaggerOperation(Summary = "Get an organization by IID", OperationId = "GetOrganization")]
    [SwaggerResponse(200, "Successfully retrieved the organization.", typeof(SingleOrganizationResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerNotFound]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> GetByIId([FromRoute, SwaggerParameter("IID of the organization to retrieve.", Required = true)] int iid)
    {
        IUserIds userIdsDomainModel = _userIdsFactory.Create(User.GetCurrentUserId());

        // A single lookup is expressed as a list query: an InSet filter holding only the route
        // value, e.g. iid 42 gives Values = [42], so at most the matching organization comes back.
        OrganizationFilter filter = new OrganizationFilter()
        {
            Id = new IntFilter()
            {
                Type = IntMatchType.InSet,
                Values = new List<int>() { iid }
            }
        };

        // Reuses the same paged query that Get and Search use, so the same filtering by caller ids
        // applies to single lookups.
        PagedServiceLayerResponse<ExistingOrganization> response = await _organizationInteractor.Get(filter, userIdsDomainModel);
        // When the query matches nothing, Data is empty and result becomes null; otherwise the
        // first (and only expected) match is mapped.
        var result = response != null && response.Data.Any()
            ? _mapper.Map<OrganizationDTO>(response.Data.FirstOrDefault())
            : null;

        // The null-forgiving operator only silences the compiler warning; when no organization
        // matched, null is what gets added as the response data.
        return _responseBuilder
            .ForRead<OrganizationDTO>()
            .AddData(result!)
            .AddInformation(response.Information)
            .BuildResult();
    }

    /// <summary>
    /// Get all organizations.
    /// </summary>
    /// <returns>A list of organizations.</returns>
    [HttpGet]
    [SwaggerOperation(Summary = "Get all organizations", OperationId = "GetOrganizations")]
    [SwaggerResponse(200, "Successfully retrieved organizations.", typeof(PagedOrganizationResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> Get([FromQuery, SwaggerParameter("Specify paging and sorting behavior.")] OrganizationPageAndSortDTO organizationFilter)
    {
        IUserIds userIdsDomainModel = _userIdsFactory.Create(User.GetCurrentUserId());

        // Paging and sorting arrive in the query string and are mapped into the same
        // OrganizationFilter type that the IID lookup and Search build.
        PagedServiceLayerResponse<ExistingOrganization> organization = await _organizationInteractor.Get(_mapper.Map<OrganizationFilter>(organizationFilter), userIdsDomainModel);
        var result = _mapper.Map<IEnumerable<OrganizationDTO>>(organization.Data);

        // Paged responses add the interactor's PagingInformation and finish with BuildPagedResult
        // instead of BuildResult.
        return _responseBuilder
            .ForRead<IEnumerable<OrganizationDTO>>()
            .AddData(result)
            .AddInformation(organization.Information)
            .AddPaginationData(organization.PagingInformation)
            .BuildPagedResult();
    }

    /// <summary>
    /// Get a list of organizations by filter request.
    /// </summary>
    /// <param name="organizationDTO">Specify the filtering, paging, and sorting behavior.</param>
    /// <returns>A list of organizations.</returns>
    [HttpPost("Search")]
    [SwaggerOperation(Summary = "Search for organizations using an OrganizationFilter", OperationId = "SearchForOrganizations")]
    [SwaggerResponse(200, "Successfully retrieved organizations.", typeof(PagedOrganizationResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> Search([FromBody, SwaggerRequestBody(Required = true, Description = "Specify filtering, paging, and sorting behavior.")] OrganizationFilterDTO organizationDTO)
    {
        IUserIds userIdsDomainModel = _userIdsFactory.Create(User.GetCurrentUserId());

        // Same pipeline as Get, except the filter comes from the request body, so callers can send
        // field filters in addition to paging and sorting.
        PagedServiceLayerResponse<ExistingOrganization> organization = await _organizationInteractor.Get(_mapper.Map<OrganizationFilter>(organizationDTO), userIdsDomainModel);
        var result = _mapper.Map<IEnumerable<OrganizationDTO>>(organization.Data);

        return _responseBuilder
            .ForRead<IEnumerable<OrganizationDTO>>()
            .AddData(result)
            .AddInformation(organization.Information)
            .AddPaginationData(organization.PagingInformation)
            .BuildPagedResult();
    }

    /// <summary>
    /// Get user defined field definitions for organizations.
    /// </summary>
    /// <returns>User defined field definitions for organizations.</returns>
    [HttpGet("Udfs")]
    [SwaggerOperation(Summary = "Get user defined field definitions for organizations", OperationId = "GetOrganizationUdfs")]
    [SwaggerResponse(200, "Successfully retrieved user defined field definitions.", typeof(OrganizationUserDefinedFieldDefinitionsResponse))]
    [SwaggerUnauthorized]
    [SwaggerValidationError]
    [SwaggerUnauthenticated]
    public async Task<IActionResult> GetUdfDefinitions()
    {
        IUserIds userIdsDomainModel = _userIdsFactory.Create(User.GetCurrentUserId());

        // The definitions are looked up using the caller's ids, the same as the organization
        // queries.
        ServiceLayerResponse<IEnumerable<UdfDefinition>> response = await _organizationInteractor.GetUserDefinedFieldDefinitions(userIdsDomainModel);

        // The explicit two-type Map converts the whole definition collection into one
        // OrganizationUdfDefinitionsDTO rather than into a list of per-definition DTOs.
        return _responseBuilder
            .ForRead<OrganizationUdfDefinitionsDTO>()
            .AddData(_mapper.Map<IEnumerable<UdfDefinition>, OrganizationUdfDefinitionsDTO>(response.Data))
            .AddInformation(response.Information)
            .BuildResult();
    }

    /// <summary>
    /// Get service contracts for an organization.
    /// </summary>
    /// <param name="iid">Iid of the organization to retrieve contracts for.</param>
    /// <param name="contractFilter">Specify paging and sorting behavior.</param>
    /// <returns>A paged list of service contracts.</returns>
    [HttpGet("{iid}/Contracts")]
    [SwaggerOperation(Summary = "Get service contracts for an organization", OperationId = "GetOrganizationContracts")]
    [SwaggerResponse(200, "Successfully retrieved service contracts.", typeof(PagedOrganizationServiceContractResponse))]
    [SwaggerUnauthorized]
    [SwaggerUnauthenticated]
    [SwaggerValidationError]
    public async Task<IActionResult> GetContracts(
        [FromRoute, SwaggerParameter("Iid of the organization to retrieve contracts for.", Required = true)] int iid,
        [FromQuery, SwaggerParameter("Specify paging and sorting behavior.")] OrganizationContractPageAndSortDTO contractFilter)
    {
        IUserIds userIdsDomainModel = _userIdsFactory.Create(User.GetCurrentUserId());

        // Paging and sorting come from the query string; the organization scope is added
        // afterwards so it cannot come from the client.
        OrganizationServiceContractFilter filter = _mapper.Map<OrganizationServiceContractFilter>(contractFilter, opt =>
        {
            opt.AfterMap((src, dest) =>
            {
                // AfterMap runs once AutoMapper has filled the filter, so this InSet filter
                // replaces any OrganizationId the mapping produced, e.g.
                // /Organizations/7/Contracts lists only contracts for organization 7.
                dest.OrganizationId = new IntFilter() { Type = IntMatchType.InSet, Values = new List<int>() { iid } };
            });
        });

        // Contracts are listed through their own interactor, which also receives the caller's ids.
        PagedServiceLayerResponse<OrganizationServiceContract> response = await _listContractsInteractor.List(filter, userIdsDomainModel);
        IEnumerable<OrganizationContractDTO> result = _mapper.Map<IEnumerable<OrganizationContractDTO>>(response.Data);

        return _responseBuilder
            .ForRead<IEnumerable<OrganizationContractDTO>>()
            .AddData(result)
            .AddInformation(response.Information)
            .AddPaginationData(response.PagingInformation)
            .BuildPagedResult();
    }

    /// <summary>
    /// Delete an organization.
    /// </summary>
    /// <param name="requestDto">Delete Parameters.</param>
    /// <returns>The organization that was deleted.</returns>
    [HttpDelete]
    [BlockWhenNotInDevelopment]
    [SwaggerOperation(Summary = "Delete an organization", OperationId = "DeleteOrganization")]
    [SwaggerResponse(200, "Delete was successful", typeof(DeleteOrganizationResponse))]
    [SwaggerUnauthorized]
    [SwaggerUnauthenticated]
    [SwaggerValidationError]
    [SwaggerNotFound]
    public async Task<IActionResult> Delete([FromBody, SwaggerRequestBody(Required = true, Description = "Delete Parameters")] DeleteOrganizationDTO requestDto)
    {
        // Delete passes the raw current user id instead of an IUserIds model, along with the
        // target IID and the replacement primary organization IID from the body, all unchanged.
        ServiceLayerResponse<int> response = await _deleteOrganizationInteractor.Delete(requestDto.TargetOrganizationIId, requestDto.UserReplacementPrimaryOrganizationIId, User.GetCurrentUserId());

        // The response data is the target IID taken from the request, not response.Data; only the
        // interactor's Information is carried over from the result.
        return _responseBuilder
            .ForDelete<int>()
            .AddData(requestDto.TargetOrganizationIId)
            .AddInformation(response.Information)
            .BuildResult();
    }
}
