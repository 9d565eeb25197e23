/*
 * Serves HTTP endpoints under v1/locations to read one location by ID, list all locations, create
 * a location and update one, passing each request on to the injected location operations object.
 * Every action runs its business call through ExecuteStepWithTracingAsync with this controller's
 * TraceSource. Any exception raised inside an action, including its own null-body check, is caught
 * and rethrown from GenerateHttpResponseException with an action-specific resource message and the
 * Location entity name. The same operations instance goes to the base controller and is also kept
 * in a field here.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;
using Obverel.API.Infrastructure;
using Obverel.API.Security;

using static Obverel.Domain.Common.Globals.Globals;
using static Obverel.Resources.Globalization.ApplicationResourceManager;
using Obverel.Domain.Common.Validation;
using ObveRel.Common;
using Obverel.DataModels.DTOs;

namespace Obverel.API.Controllers
{
    using System.Diagnostics;
    using Microsoft.Extensions.Logging;
    
    [APIAuthorization]
    public class LocationsController : BaseBusinessOperationsController<Obverel.API.Data.Models.Models.LocationModels.Location, ReadLocationDTO>
    {
        #region Fields
        /// <summary>
        /// Named after this controller's full type name and shared by all four actions as their
        /// trace target.
        /// </summary>
        private readonly TraceSource _traceSource = new TraceSource(typeof(LocationsController).FullName);
        /// <summary>
        /// Held as the location-specific interface so actions can call location-only methods such
        /// as FetchLocationForLocationIDAsync and GetAllLocationsAsync.
        /// </summary>
        private readonly Obverel.BusinessLogic.ILocationBusinessLayerOperationsAsync _locationOperations;
        #endregion

        #region Constructors
        public LocationsController(ILogger<LocationsController> logger, Obverel.BusinessLogic.ILocationBusinessLayerOperationsAsync locationOperations) : base(logger, locationOperations)
        {
            _locationOperations = locationOperations;
        }
        #endregion
        #region Methods

        [HttpGet]
        [Route("v1/locations/{locationID}")]
        [RequestLoggingFilter]
        [MethodSummary(ResourceString.GetLocationForLocationIDAsync)]
        [MethodImplementationNotes(ResourceTextFile.GetLocationForLocationIDAsync)]
        [ParameterDescription("locationID", ResourceString.GetLocationForLocationIdAsyncParameterDescriptionLocationId)]
        public async Task<ReadLocationDTO> GetLocationForLocationIDAsync(String locationID)
        {
            try
            {
                // The lambda defers the fetch so the tracing wrapper invokes it. locationID is
                // passed on as the raw route string without any check here.
                return await ExecuteStepWithTracingAsync(_traceSource,
                                              () => this._locationOperations.FetchLocationForLocationIDAsync(locationID));
            }
            catch (Exception ex)
            {
                // Every failure type, not just a missing location, ends up as the same
                // UnableToGetEntity response.
                throw this.GenerateHttpResponseException(ResourceString.UnableToGetEntity, EntityName.Location, null, ex);
            }
        }

        [HttpGet]
        [Route("v1/locations/")]
        [RequestLoggingFilter]
        [MethodSummary(ResourceString.GetAllLocationsAsync)]
        [MethodImplementationNotes(ResourceTextFile.GetAllLocationsAsync)]
        public async Task<QueryResultsContainer<ReadLocationDTO>> GetAllLocationsAsync()
        {
            try
            {
                // The result comes back wrapped in a QueryResultsContainer rather than as a bare
                // collection.
                return await ExecuteStepWithTracingAsync(_traceSource,
                                              () => this._locationOperations.GetAllLocationsAsync());
            }
            catch (Exception ex)
            {
                throw this.GenerateHttpResponseException(ResourceString.UnableToGetEntity, EntityName.Location, null, ex);
            }
        }

        [HttpPost]
        [Route("v1/locations/")]
        [RequestLoggingFilter]
        [ValidateModelFilter]
        [MethodSummary(ResourceString.CreateLocationAsync)]
        [MethodImplementationNotes(ResourceTextFile.CreateLocationAsync)]
        [ParameterDescription("createLocationDTO", ResourceString.CreateLocationAsync_ParameterDescription_createLocationDTO)]
        [ResponseType(typeof(String))]
        public async Task<HttpResponseMessage> CreateLocationAsync(CreateLocationDTO createLocationDTO)
        {
            try
            {
                // A missing body is checked here as well as by ValidateModelFilter. Because the
                // throw is inside the try, it is turned by the catch below into an
                // UnableToCreateItems response.
                if (createLocationDTO == null)
                {
                    throw new ModelValidationException(GetFormattedResourceString(ResourceString.ModelNull, ApplicationResourceDeployment.API, typeof(CreateLocationDTO).Name));
                }
                var createdLocationId = await ExecuteStepWithTracingAsync(_traceSource,
                                () => this._locationOperations.CreateLocationAsync(createLocationDTO));
                // Replies with status 201 and the new identifier as the body.
                return Request.CreateResponse(HttpStatusCode.Created, createdLocationId);
            }
            catch (Exception ex)
            {
                throw this.GenerateHttpResponseException(ResourceString.UnableToCreateItems, EntityName.Location, null, ex);
            }
        }

        [HttpPut]
        [Route("v1/locations/")]
        [RequestLoggingFilter]
        [ValidateModelFilter]
        [MethodSummary(ResourceString.UpdateLocationAsync)]
        [MethodImplementationNotes(ResourceTextFile.UpdateLocationAsync)]
        [ParameterDescription("updateLocationDTO", ResourceString.UpdateLocationAsync_ParameterDescription_updateLocationDTO)]
        [ResponseType(typeof(String))]
        public async Task<HttpResponseMessage> UpdateLocationAsync(UpdateLocationDTO updateLocationDTO)
        {
            try
            {
                // Same null-body guard as create. Its exception is converted by this action's
                // catch into an UnableToUpdateEntity response.
                if (updateLocationDTO == null)
                {
                    throw new ModelValidationException(GetFormattedResourceString(ResourceString.ModelNull, ApplicationResourceDeployment.API, typeof(UpdateLocationDTO).Name));
                }
                var updatedLocationId = await ExecuteStepWithTracingAsync(_traceSource,
                                () => this._locationOperations.UpdateLocationAsync(updateLocationDTO));
                // Unlike create, a successful update answers 200 with the identifier returned by
                // the update call.
                return Request.CreateResponse(HttpStatusCode.OK, updatedLocationId);
            }
            catch (Exception ex)
            {
                // Uses the update-specific message so callers can tell a failed update from a
                // failed create or read.
                throw this.GenerateHttpResponseException(ResourceString.UnableToUpdateEntity, EntityName.Location, null, ex);
            }
        }

        #endregion
    }
}
