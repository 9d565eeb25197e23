/*
 * Accepts multipart uploads of one or more files for an issue chosen by the route iid. The form
 * DTO is mapped to a PrivateableAttachmentInput whose EntityId is set to the route iid, and each
 * uploaded file is wrapped as a FileAttachment holding its read stream, name and size. The
 * wrapping is a deferred Select, so each stream is opened only when the attachment interactor
 * enumerates the sequence. The interactor gets the files, the input and the caller's user ids, and
 * the attachments it returns are mapped to AttachmentDTO and sent back with its information as a
 * paged read result.
 */
using AutoMapper;
using Obverel.ApiV2.Core;
using Obverel.ApiV2.Core.Authentication;
using Obverel.ApiV2.Site.Extensions.Attributes;
using Obverel.ApiV2.Site.Models;
using Obverel.ApiV2.Site.Models.DTO.Attachments;
using Obverel.ApiV2.Site.Models.Interfaces;
using Obverel.Domain.Business.Attachments;
using Obverel.Domain.Business.Attachments.Interfaces;
using Obverel.Domain.Business.Issues.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Models.Attachments;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Attachments;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Controllers
{
    /// <summary>
    /// Controller for Attachments
    /// </summary>
    [SwaggerTag]
    [ApiController]
    [Route("Issues/{iid:int}/Attachments")]
    public class IssueAttachmentsController : ControllerBase
    {
        private readonly IUserIdsFactory _userIdsFactory;
        private readonly IApiResponseBuilder _responseBuilder;
        private readonly IIssueAttachmentInteractor _attachmentInteractor;
        private readonly IMapper _mapper;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="userIdsFactory">UserIdsFactory to make user ids within</param>
        /// <param name="responseBuilder">response builder to build response objects</param>
        /// <param name="attachmentInteractor">attachment interactor to perform case and issue attachment actions</param>
        /// <param name="mapper">mapper to convert to/from DTO and service layer</param>
        public IssueAttachmentsController(
            IUserIdsFactory userIdsFactory,
            IApiResponseBuilder responseBuilder,
            IIssueAttachmentInteractor attachmentInteractor,
            IMapper mapper)
        {
            _userIdsFactory = userIdsFactory;
            _responseBuilder = responseBuilder;
            _attachmentInteractor = attachmentInteractor;
            _mapper = mapper;
        }

        /// <summary>
        /// Upload a new attachment to an issue
        /// </summary>
        /// <param name="iid">iid of the issue to add attachments to</param>
        /// <param name="createAttachmentsDTO">representation of the attachment(s) to add</param>
        /// <returns>attachment reponse object</returns>
        [HttpPost("Upload")]
        [SwaggerOperation(
             Summary = "Upload an attachment to an issue",
             OperationId = "UploadIssueAttachment"
         )]
        [SwaggerResponse(200, "Successfully uploaded issue attachment.", Type = typeof(CreateIssueAttachmentResponse))]
        [Consumes("multipart/form-data")]
        [SwaggerUnauthorized]
        [SwaggerValidationError]
        [SwaggerUnauthenticated]
        [RequestSizeLimit(2147483647)]
        public async Task<IActionResult> Upload(
            [FromRoute, SwaggerParameter("The IID of the issue to add attachments to.")] int iid,
            [FromForm, SwaggerParameter("The properties of the attachments being added.")] CreateAttachmentDTO createAttachmentsDTO)
        {

            // A read builder for the AttachmentDTO sequence is created up front and gets its data
            // and information only after the upload finishes.
            ApiResponseBuilder<IEnumerable<AttachmentDTO>> response = _responseBuilder.ForRead<IEnumerable<AttachmentDTO>>();

            // map params to objects
            IUserIds userIds = _userIdsFactory.Create(User.GetCurrentUserId());
            // AfterMap runs after the DTO's own members are mapped, so EntityId always ends up as
            // the route iid, whatever the form supplies.
            var attachmentInput = _mapper.Map<PrivateableAttachmentInput>(createAttachmentsDTO,
                (opts) =>
                {
                    // The discarded first argument is the source DTO; only the destination is
                    // changed.
                    opts.AfterMap((__, dest) => dest.EntityId = iid);
                }
            );

            // Turn incoming files into streamed attachments
            var attachments = createAttachmentsDTO.File.Select(file => new FileAttachment()
            {
                Content = file.OpenReadStream(),
                FileName = file.FileName,
                FileSize = (int)file.Length,
            });

            // upload attachments
            PagedServiceLayerResponse<PrivateableQueriedAttachment> uploadResponse = await _attachmentInteractor.UploadAttachments(attachments, attachmentInput, userIds);

            // A null Data from the interactor stays null and is not handed to the mapper;
            // otherwise the returned attachments become AttachmentDTO objects.
            var data = uploadResponse.Data == null ? null : _mapper.Map<IEnumerable<AttachmentDTO>>(uploadResponse.Data);
            // No pagination data is added here, so the paged result is built from the data and
            // information alone.
            return response
                .AddData(data)
                .AddInformation(uploadResponse.Information)
                .BuildPagedResult();

        }
    }
}
