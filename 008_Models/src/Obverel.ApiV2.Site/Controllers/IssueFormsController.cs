/*
 * Serves one read endpoint that returns the form configuration for an issue type, as seen by the
 * calling user. The caller's id is turned into a user-ids object, and the interactor does the
 * lookup with it. On success, AutoMapper maps the domain data to IssueFormConfigurationDTO. In
 * either case the interactor's Information is handed to the response builder, which shapes the
 * HTTP result.
 */
using AutoMapper;
using Obverel.ApiV2.Core.Authentication;
using Obverel.ApiV2.Site.Extensions.Attributes;
using Obverel.ApiV2.Site.Models;
using Obverel.ApiV2.Site.Models.DTO.Issues;
using Obverel.ApiV2.Site.Models.Interfaces;
using Obverel.Domain.Business.IssueForm.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Controllers
{
    /// <summary>
    /// With [Route("[controller]")] the base path is the class name without its Controller suffix,
    /// so the endpoint below answers GET IssueForms/IssueType/{issueTypeIid}, for example
    /// IssueForms/IssueType/7.
    /// </summary>
    [ApiController]
    [Route("[controller]")]
    [SwaggerTag]
    public class IssueFormsController : ControllerBase
    {
        private readonly IUserIdsFactory _userIdsFactory;
        private readonly IMapper _mapper;
        private readonly IApiResponseBuilder _responseBuilder;
        private readonly IIssueFormConfigurationInteractor _issueFormConfigurationInteractor;

        public IssueFormsController(
            IUserIdsFactory userIdsFactory,
            IMapper mapper,
            IApiResponseBuilder apiResponseBuilder,
            IIssueFormConfigurationInteractor issueFormConfigurationInteractor)
        {
            _userIdsFactory = userIdsFactory;
            _mapper = mapper;
            _responseBuilder = apiResponseBuilder;
            _issueFormConfigurationInteractor = issueFormConfigurationInteractor;
        }

        /// <summary>
        /// The :int constraint means a segment such as "abc" does not match this route at all, so
        /// the action is never reached with a non-numeric id.
        /// </summary>
        [HttpGet("IssueType/{issueTypeIid:int}")]
        [SwaggerOperation
        (
            Summary = "Gets issue form configuration by issue type IID.",
            OperationId = "GetIssueFormConfiguration"
        )]
        [SwaggerResponse(200, "Successfully retrieved issue form information.", typeof(IssueFormConfigurationResponse))]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerNotFound]
        [SwaggerUnauthenticated]
        public async Task<IActionResult> GetIssueFormConfiguration(
            [FromRoute, SwaggerParameter("The issue type IID to get the form configuration for.")] int issueTypeIid)
        {
            // The id is read from the authenticated principal, not from the route, so the same
            // issue type IID is looked up on behalf of whoever is calling.
            var userIds = _userIdsFactory.Create(User.GetCurrentUserId());
            var serviceLayerResponse = await _issueFormConfigurationInteractor
                .GetIssueFormConfiguration(issueTypeIid, userIds);

            // On failure no mapping is attempted, and the result carries only the interactor's
            // Information with no data.
            if (!serviceLayerResponse.IsSuccess)
            {
                return _responseBuilder
                    .ForRead<IssueFormConfigurationDTO>()
                    .AddInformation(serviceLayerResponse.Information)
                    .BuildResult();
            }

            var issueFormConfigurationDTO = _mapper.Map<IssueFormConfigurationDTO>(serviceLayerResponse.Data);

            return _responseBuilder
                .ForRead<IssueFormConfigurationDTO>()
                .AddData(issueFormConfigurationDTO)
                .AddInformation(serviceLayerResponse.Information)
                .BuildResult();
        }
    }
}
