using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Obverel.API.Data.Models.Models.LocationModels;
using ObveRel.Common;
using Obverel.DataModels;
using Obverel.DataModels.DTOs;
using Obverel.Domain.Common.Properties;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Reflection;
using Obverel.Domain.Common.Utilities;
using Obverel.Resources.Globalization;
using ObveRel.Common;
using System.Dynamic;
using Obverel.Domain.Common.Validation;

namespace Obverel.BusinessLogic
{
    /// <summary>
    /// This class is responsible for providing the ability to perform operations on Location-related business entities.
    /// </summary>
    public class LocationOperations : BusinessLayerOperations<Location, ReadLocationDTO>, ILocationBusinessLayerOperationsAsync
    {
        #region Fields
        private readonly LocationDataModelBuilder _locationDataModelBuilder;

        [UsedImplicitly]
        private bool _isDisposed;

        #endregion

        #region Constructor

        public LocationOperations(IBusinessOperationsDependencyContainer<Location, ReadLocationDTO> container)
            : base(container)
        {
            _locationDataModelBuilder = container.DataModelBuilder as LocationDataModelBuilder;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Persists the Location model to the data tier. This logic is performed by callers wrapped in a transaction retry loop.
        /// </summary>
        /// <param name="createLocationDTO"> The <see cref="CreateLocationDTO"/> that contains data for the entity to create. </param>
        /// <returns> A <see cref="Task"/> wrapping a <see cref="string"/> for the ID of the created Location. </returns>
        private async Task<string> PersistCreateLocationModelAsync(CreateLocationDTO createLocationDTO)
        {
            _traceSource.TraceEvent(TraceEventType.Information,
                CommonSettings.Default.GenericTraceSourceEventID,
                Utilities.TraceTextWithThreadIDGenerator("Executing transaction loop iteration for CreateLocationAsync."));

            var location = DataModelMappingConfiguration.CurrentMapper.Map<Location>(createLocationDTO);
            location.CreatedBy = CommonSettings.Default.APIEffectiveUserID;
            location.CreatedDate = DateTime.Now;

            await Container.Repository.InsertAndSaveAsync(location);

            return await Task.FromResult(createLocationDTO.LocationID);
        }

        /// <summary>
        /// Persists the updated Location model to the data tier. This is subject to having
        /// its data tier transaction repeatedly executed by callers as a result of concurrency conflicts at the data tier.
        /// </summary>
        /// <param name="updateLocationDTO"> The <see cref="UpdateLocationDTO"/> that contains data to update the Location. </param>
        /// <returns> A <see cref="Task"/> wrapping a <see cref="string"/> unique ID of the updated Location. </returns>
        private async Task<string> PersistUpdateLocationModelAsync(UpdateLocationDTO updateLocationDTO)
        {
            _traceSource.TraceEvent(TraceEventType.Information,
                CommonSettings.Default.GenericTraceSourceEventID,
                Utilities.TraceTextWithThreadIDGenerator("Executing transaction loop iteration for UpdateLocationAsync."));

            var location = await Container.Repository.SingleOrDefaultAsync(l => l.LocationID == updateLocationDTO.LocationID);

            var locationUpdate = DataModelMappingConfiguration.CurrentMapper.Map(updateLocationDTO, location);

            locationUpdate.ModifiedBy = CommonSettings.Default.APIEffectiveUserID;
            locationUpdate.ModifiedDate = DateTime.Now;

            await Container.Repository.UpdateAndSaveAsync(locationUpdate);

            return await Task.FromResult(updateLocationDTO.LocationID);
        }

        #endregion
        #region Interface Methods

        /// <summary>
        /// This method queries for a Location by unique ID.
        /// </summary>
        /// <param name="locationID"> The key of the entity being requested. </param>
        /// <returns> A <see cref="ReadLocationDTO"/> representing the requested Location, wrapped in a <see cref="Task"/>. </returns>
        public async Task<ReadLocationDTO> FetchLocationForLocationIDAsync(string locationID)
        {
            var queryParameters = new QueryDataModelParameters<ReadLocationDTO>(_traceSource,
                () => _locationDataModelBuilder.ValidateDataModelAsync(
                    new ReadLocationDTO { LocationID = locationID },
                    Globals.ValidationContext.FetchValidationContext),
                ApplicationResourceManager.ResourceString.FAILED_ENTITY_QUERY_MESSAGE,
                DTOValidationResult.Categories.NotFound,
                () => (locationID ?? "<null>").ToString(CultureInfo.InvariantCulture),
                () => _locationDataModelBuilder.FetchAsync(location => location.LocationID == locationID),
                (queryResult) => queryResult == null,
                ApplicationResourceManager.ResourceString.FAILED_ENTITY_QUERY_MESSAGE,
                DTOValidationResult.Categories.NotFound,
                () => (locationID ?? "<null>").ToString(CultureInfo.InvariantCulture),
                "Location for Location ID");

            return await QueryDataModelWithTracingAsync(queryParameters);
        }

        /// <summary>
        /// This method queries for all Locations in the data tier.
        /// </summary>
        /// <returns> A <see cref="QueryResultsContainer{ReadLocationDTO}"/> representing the requested Locations, wrapped in a <see cref="Task"/>. </returns>
        public async Task<QueryResultsContainer<ReadLocationDTO>> GetAllLocationsAsync()
        {
            var queryParameters = new QueryDataModelParameters<IEnumerable<ReadLocationDTO>>(_traceSource,
                null,
                ApplicationResourceManager.ResourceString.MALFORMED_INPUT_PARAMETERS_TO_OPERATION,
                DTOValidationResult.Categories.NotFound,
                () => typeof(Location).Name,
                () => _locationDataModelBuilder.QueryAllAsync(query => query.OrderBy(location => location.LocationID)),
                (queryResult) => queryResult == null || !queryResult.Any(),
                ApplicationResourceManager.ResourceString.NO_RESULTS_FOR_ENTITY_LIST_QUERY_MESSAGE,
                DTOValidationResult.Categories.NotFound,
                () => typeof(Location).Name,
                "All Locations");

            return QueryResultsContainer<ReadLocationDTO>.CreateForFullResultsQuery(
                await QueryDataModelWithTracingAsync(queryParameters), _filterCommandGetAllLocationsAsync, _sortCommandGetAllLocationsAsync);
        }

        /// <summary>
        /// Creates a new Location in the data tier. Handles transient failures with an elastic retry strategy.
        /// </summary>
        /// <param name="createLocationDTO"> The <see cref="CreateLocationDTO"/> that contains data for the entity to create. </param>
        /// <returns> A <see cref="Task"/> wrapping a <see cref="string"/> for the ID of the created Location. </returns>
        public async Task<string> CreateLocationAsync(CreateLocationDTO createLocationDTO)
        {
            var queryParameters = new QueryDataModelParameters<string>(_traceSource,
            () => _locationDataModelBuilder.ValidateDataModelAsync(createLocationDTO, Globals.ValidationContext.CreationValidationContext),
                ApplicationResourceManager.ResourceString.MALFORMED_INPUT_PARAMETERS_TO_OPERATION,
                DTOValidationResult.Categories.InvalidData,
                () => Globals.EntityName.Locations.ToString(),
                () => Container.Repository.ExecuteTransactionWithRetryLoopAsync(
                    async () => await PersistCreateLocationModelAsync(createLocationDTO),
                    CommonSettings.Default.CreateIssueTransactionRetryAttempts,
                    CommonSettings.Default.CreateIssueTransactionRetryDelayInMilliseconds),
                string.IsNullOrEmpty,
                ApplicationResourceManager.ResourceString.FAILED_ENTITY_CREATION_MESSAGE,
                DTOValidationResult.Categories.InvalidData,
                () => Globals.EntityName.Location.ToString(),
                "Location Creation");

            return await QueryDataModelWithTracingAsync(queryParameters);
        }

        /// <summary>
        /// This method updates a Location in the data tier. Handles transient failures with an elastic retry strategy.
        /// </summary>
        /// <param name="updateLocationDTO"> The <see cref="UpdateLocationDTO"/> that contains updated data. </param>
        /// <returns> A <see cref="Task"/> wrapping a <see cref="string"/> unique ID of the updated Location. </returns>
        public async Task<string> UpdateLocationAsync(UpdateLocationDTO updateLocationDTO)
        {
            var queryParameters = new QueryDataModelParameters<string>(_traceSource,
                () => _locationDataModelBuilder.ValidateDataModelAsync(updateLocationDTO, Globals.ValidationContext.ModificationValidationContext),
                ApplicationResourceManager.ResourceString.MALFORMED_INPUT_PARAMETERS_TO_OPERATION,
                DTOValidationResult.Categories.InvalidData,
                () => Globals.EntityName.Locations.ToString(),
                () => Container.Repository.ExecuteTransactionWithRetryLoopAsync(
                    async () => await PersistUpdateLocationModelAsync(updateLocationDTO),
                    CommonSettings.Default.CreateIssueTransactionRetryAttempts,
                    CommonSettings.Default.CreateIssueTransactionRetryDelayInMilliseconds),
                (queryResult) => queryResult.IsNullOrEmpty(),
                ApplicationResourceManager.ResourceString.FAILED_ENTITY_UPDATE_MESSAGE,
                DTOValidationResult.Categories.InvalidData,
                () => Globals.EntityName.Location.ToString(),
                "Location Update");

            return await QueryDataModelWithTracingAsync(queryParameters);
        }

        #endregion
        #region IDisposable Support

        protected override void Dispose(bool isDisposing)
        {
            //Note: In the context of this particular application and the remainder of this class, it should not be possible for this to be re-entrant.
            if (!_isDisposed)
            {
                _locationDataModelBuilder?.Dispose();
            }

            _isDisposed = true;

            // Call base class implementation.
            base.Dispose(isDisposing);
        }

        #endregion
        #region Fields and Variables

        /// <summary>
        /// For tracing/debugging/instrumentation purposes.
        /// </summary>
        private static readonly TraceSource _traceSource = new TraceSource(typeof(LocationOperations).FullName);
        /// <summary>
        /// This filter ensures that results are not returned without keys. It is here primarily as an illustration.
        /// </summary>
        private static readonly string _filterCommandGetAllLocationsAsync = Utilities.GenerateFilterCommand<ReadLocationDTO>((x) => string.IsNullOrEmpty(x.LocationID) == false);
        /// <summary>
        /// This sort command is the default sorting applied to full result set queries for every read all location query, unless overridden.
        /// </summary>
        private static readonly string _sortCommandGetAllLocationsAsync = Utilities.GenerateSortCommand(StaticReflection.GetMemberName<ReadLocationDTO>((x) => x.LocationID), Globals.SortDirection.Ascending);

        #endregion
    }
}
