/*
 * Handles organization business operations: fetch one by ID, fetch all, create and update. Each
 * public method builds a QueryDataModelParameters object and passes it to the inherited
 * QueryDataModelWithTracingAsync. That object holds a validation delegate, a query or persistence
 * delegate, and a predicate that decides whether the result counts as a failure. It also holds,
 * for each stage, a resource string, a category and a value-text delegate used for reporting.
 * Create and update run their private persist helpers inside the repository's transaction retry
 * loop, and those helpers stamp audit fields with the configured API user and the local time. The
 * data model builder comes from the dependency container and is released in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Obverel.API.Data.Models.Models.OrganizationModels;
using Obverel.BusinessLogic;
using Obverel.DataModels;
using Obverel.DataModels.DTOs;
using ObveRel.Common;
using Obverel.Domain.Common.Validation;
using Obverel.Resources.Globalization;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Properties;
using Obverel.Domain.Common.Utilities;
using Obverel.Domain.Common.Reflection;

namespace Obverel.API.BusinessLayer.Operations
{
    /// <summary>
    /// Performs business operations for organizations.
    /// </summary>
    public class OrganizationOperations :
        BusinessLayerOperations<Obverel.API.Data.Models.Models.OrganizationModels.Organization, ReadOrganizationDTO>, IOrganizationBusinessLayerOperationsAsync
    {
        #region Private data members

        /// <summary>
        /// The trace source to use for all instances of this class and child classes/instances (one per AppDomain).
        /// </summary>
        private static readonly TraceSource _traceSource = new TraceSource(typeof(OrganizationOperations).FullName);

        /// <summary>
        /// The organization data model builder for this operations class instance.
        /// </summary>
        private readonly OrganizationDataModelBuilder _organizationDataModelBuilder;

        /// <summary>
        /// The Is Disposed flag to detect redundant calls.
        /// </summary>
        [UsedImplicitly]
        private bool _isDisposed;

        #endregion Private data members

        #region Constructors

        /// <summary>
        /// The builder is taken from the container rather than created here. The `as` cast leaves
        /// the field null when the container holds a different builder type, and Dispose tolerates
        /// that through its null-conditional call.
        /// </summary>
        public OrganizationOperations(IBusinessOperationsDependencyContainer<Obverel.API.Data.Models.Models.OrganizationModels.Organization, ReadOrganizationDTO> container)
            : base(container)
        {
            _organizationDataModelBuilder = container.DataModelBuilder as OrganizationDataModelBuilder;
        }

        #endregion Constructors

        #region Create Organization Model Methods

        /// <summary>
        /// Runs once per attempt of the retry loop in CreateOrganizationAsync, so each attempt maps
        /// a fresh entity from the DTO before inserting and saving it.
        /// </summary>
        private async Task<int> PersistCreateOrganizationModelAsync(CreateOrganizationDTO createOrganizationDTO)
        {
            _traceSource.TraceEvent(
                TraceEventType.Information,
                CommonSettings.Default.GenericTraceSourceEventID,
                Utilities.TraceTextWithThreadIDGenerator(
                    "Executing transaction loop iteration for CreateOrganizationAsync."));

            // Mapping goes through the static DataModelMappingConfiguration.CurrentMapper, not the
            // IMapper handed to other builders.
            var organization = DataModelMappingConfiguration.CurrentMapper.Map<Organization>(createOrganizationDTO);
            organization.CreatedBy = CommonSettings.Default.APIEffectiveUserID;
            organization.CreatedDate = DateTime.Now;

            await Container.Repository.InsertAndSaveAsync(organization);
            // OrganizationID is read only after InsertAndSaveAsync completes, so any key the save
            // assigns is the value returned. Task.FromResult just wraps that already-known
            // integer.
            return await Task.FromResult(organization.OrganizationID);
        }

        #endregion Create Organization Model Methods

        #region Modify Organization Model Methods

        /// <summary>
        /// Runs once per attempt of the retry loop in UpdateOrganizationAsync. It reloads the
        /// entity by the DTO's OrganizationID, overlays the DTO onto it, stamps the modified fields
        /// and saves.
        /// </summary>
        private async Task<int> PersistUpdateOrganizationModelAsync(UpdateOrganizationDTO updateOrganizationDTO)
        {
            _traceSource.TraceEvent(
                TraceEventType.Information,
                CommonSettings.Default.GenericTraceSourceEventID,
                Utilities.TraceTextWithThreadIDGenerator(
                    "Executing transaction loop iteration for UpdateOrganizationnAsync."));

            var organization = await Container.Repository.SingleOrDefaultAsync(
                    org => org.OrganizationID == updateOrganizationDTO.OrganizationID);

            // The two-argument Map writes DTO values into the loaded instance instead of building
            // a new one. Members not covered by the mapping keep their loaded values.
            organization = DataModelMappingConfiguration.CurrentMapper.Map(updateOrganizationDTO, organization);

            organization.ModifiedBy = CommonSettings.Default.APIEffectiveUserID;
            organization.ModifiedDate = DateTime.Now;

            await Container.Repository.UpdateAndSaveAsync(organization);
            return await Task.FromResult(organization.OrganizationID);
        }

        #endregion Modify Organization Model Methods

        #region IOrganizationBusinessLayerOperationsAsync Members

        /// <summary>
        /// Fetches a <see cref="ReadOrganizationDTO"/> for the specified Organization ID.
        /// </summary>
        /// <param name="organizationID"></param>
        /// <returns></returns>
        public async Task<ReadOrganizationDTO> FetchOrganizationForOrganizationIDAsync(int organizationID)
        {
            // Validation sees a ReadOrganizationDTO that carries only the requested ID. Both the
            // validation failure and a null fetch result are reported as NotFound with
            // INVALID_ARGUMENTS_PROVIDED, and the ID is formatted with the invariant culture, so
            // 42 becomes "42".
            var p = new QueryDataModelParameters<ReadOrganizationDTO>(
                _traceSource,
                () => _organizationDataModelBuilder.ValidateDataModelAsync(
                            new ReadOrganizationDTO { OrganizationID = organizationID }, Globals.ValidationContext.Read),
                ApplicationResourceManager.ResourceString.INVALID_ARGUMENTS_PROVIDED,
                DTOValidationResult.Categories.NotFound,
                () => organizationID.ToString(CultureInfo.InvariantCulture),
                () => _organizationDataModelBuilder.FetchAsync(organization => organization.OrganizationID == organizationID),
                queryResult => queryResult == null,
                ApplicationResourceManager.ResourceString.INVALID_ARGUMENTS_PROVIDED,
                DTOValidationResult.Categories.NotFound,
                () => organizationID.ToString(CultureInfo.InvariantCulture),
                "Organization for Organization ID");

            return await QueryDataModelWithTracingAsync(p);
        }

        /// <summary>
        /// Gets all the organizations in the repository.
        /// </summary>
        /// <returns></returns>
        public async Task<QueryResultsContainer<ReadOrganizationDTO>> GetAllOrganizationsAsync()
        {
            // No real validation is done here: the delegate returns a new, empty
            // DTOValidationResults. Results are ordered by OrganizationID. Only a null result
            // counts as a failure, so an empty collection passes through.
            var p = new QueryDataModelParameters<IEnumerable<ReadOrganizationDTO>>(
                _traceSource,
                async () => await Task.Run(() => new DTOValidationResults()),
                ApplicationResourceManager.ResourceString.COLLECTION_NOT_FOUND_FOR,
                DTOValidationResult.Categories.NotFound,
                () => typeof(Organization).Name,
                () => _organizationDataModelBuilder.QueryAllAsync(query => query.OrderBy(x => x.OrganizationID)),
                queryResult => queryResult == null,
                ApplicationResourceManager.ResourceString.COLLECTION_NOT_FOUND_FOR,
                DTOValidationResult.Categories.NotFound,
                () => typeof(Organization).Name,
                "All Organizations");

            // The raw query results are wrapped together with the static filter command
            // (OrganizationID > 0) and sort command (OrganizationID, no direction), built once per
            // AppDomain.
            return QueryResultsContainer<ReadOrganizationDTO>.CreateForFullResultsQuery(
                        await QueryDataModelWithTracingAsync(p),
                        _filterCommandGetAllOrganizationsAsync,
                        _sortCommandGetAllOrganizationsAsync);
        }

        /// <summary>
        /// Creates a new entry in the repository for the <see cref="CreateOrganizationDTO"/> that was provided.
        /// </summary>
        /// <param name="createOrganizationDTO"></param>
        /// <returns></returns>
        public async Task<int> CreateOrganizationAsync(CreateOrganizationDTO createOrganizationDTO)
        {
            // Validation uses the Create context, and failures are reported in the User category.
            // Persistence runs inside ExecuteTransactionWithRetryLoopAsync, with the attempt count
            // and delay read from settings. A returned ID of 0 is treated as a failure and
            // reported with METHOD_RETURNED_EMPTY_DEFAULT.
            return await QueryDataModelWithTracingAsync(
                new QueryDataModelParameters<int>(
                    _traceSource,
                    () => _organizationDataModelBuilder.ValidateDataModelAsync(
                                createOrganizationDTO, Globals.ValidationContext.Create),
                    ApplicationResourceManager.ResourceString.FILTER_VALUE_NOT_PROVIDED,
                    DTOValidationResult.Categories.User,
                    () => Globals.EntityName.OrganizationModel.ToString(),
                    () => Container.Repository.ExecuteTransactionWithRetryLoopAsync(
                            async () => await PersistCreateOrganizationModelAsync(createOrganizationDTO),
                                    CommonSettings.Default.CreateIssueTransactionRetryAttempts,
                                    CommonSettings.Default.CreateIssueTransactionRetryDelayInMilliseconds),
                    createdOrganizationId => createdOrganizationId == 0,
                    ApplicationResourceManager.ResourceString.METHOD_RETURNED_EMPTY_DEFAULT,
                    DTOValidationResult.Categories.User,
                    () => Globals.EntityName.Organization.ToString(),
                    "Organization Creation")
            );
        }

        /// <summary>
        /// Updates a entry in the repository for the <see cref="UpdateOrganizationDTO"/> that was provided.
        /// </summary>
        /// <param name="updateOrganizationDTO"></param>
        /// <returns></returns>
        public async Task<int> UpdateOrganizationAsync(UpdateOrganizationDTO updateOrganizationDTO)
        {
            // Follows the same shape as CreateOrganizationAsync, but validates in the Modify
            // context and reports a zero ID with METHOD_RETURNED_0_DEFAULT. It reuses the
            // CreateIssue retry attempt and delay settings. On success it returns the ID of the
            // updated organization.
            return await QueryDataModelWithTracingAsync(
                new QueryDataModelParameters<int>(
                    _traceSource,
                    () => _organizationDataModelBuilder.ValidateDataModelAsync(
                                updateOrganizationDTO, Globals.ValidationContext.Modify),
                    ApplicationResourceManager.ResourceString.FILTER_VALUE_NOT_PROVIDED,
                    DTOValidationResult.Categories.User,
                    () => Globals.EntityName.OrganizationModel.ToString(),
                    () => Container.Repository.ExecuteTransactionWithRetryLoopAsync(
                            async () => await PersistUpdateOrganizationModelAsync(updateOrganizationDTO),
                                    CommonSettings.Default.CreateIssueTransactionRetryAttempts,
                                    CommonSettings.Default.CreateIssueTransactionRetryDelayInMilliseconds),
                    id => id == 0,
                    ApplicationResourceManager.ResourceString.METHOD_RETURNED_0_DEFAULT,
                    DTOValidationResult.Categories.User,
                    () => Globals.EntityName.Organization.ToString(),
                    "Organization Edit")
            );
        }

        #endregion IOrganizationBusinessLayerOperationsAsync Members

        #region Private Static Data Members

        /// <summary>
        /// The filter command for the <see cref="GetAllOrganizationsAsync"/> method call.
        /// </summary>
        private static readonly string _filterCommandGetAllOrganizationsAsync =
            Utilities.GenerateFilterCommand<ReadOrganizationDTO>(x => x.OrganizationID > 0);

        /// <summary>
        /// The sort command for the <see cref="GetAllOrganizationsAsync"/> method call.
        /// </summary>
        private static readonly string _sortCommandGetAllOrganizationsAsync =
            Utilities.GenerateSortCommand($"OrganizationID", Globals.SortDirection.None);

        #endregion Private Static Data Members

        #region IDisposable Support

        /// <summary>
        /// The builder is disposed only on the first call, whatever the value of isDisposing. The
        /// flag is then set, and the base implementation runs on every call.
        /// </summary>
        protected override void Dispose(bool isDisposing)
        {
            if (!_isDisposed)
            {
                _organizationDataModelBuilder?.Dispose();
            }

            _isDisposed = true;

            // Call the base class implementation.
            base.Dispose(isDisposing);
        }

        #endregion IDisposable Support
    }
}
