/*
 * Provides read operations for Department records, mapping them to ReadDepartmentDTO: fetch one by
 * DepartmentID or list all in DepartmentID order. Each operation describes its work as a
 * QueryDataModelParameters object of delegates and messages and lets the inherited
 * QueryDataModelWithTracingAsync carry it out with tracing. The delegates all call the
 * DepartmentDataModelBuilder captured from the dependency container at construction. The list
 * operation hands its result, along with static filter and sort command strings, to a
 * QueryResultsContainer factory.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Obverel.API.Data.Models.Models.DepartmentModels;
using Obverel.DataModels;
using Obverel.DataModels.DTOs;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Reflection;
using Obverel.Domain.Common.Utilities;
using ObveRel.Common;

namespace Obverel.BusinessLogic
{
    /// <summary>
    /// Implements the <see cref="BusinessLayerOperations{TEntity, TDataModel}" /> abstract class to provide the business logic necessary for handling operations on the 
    /// Department domain entity. 
    /// </summary>
    /// <seealso cref="BusinessLayerOperations{TEntity, TDataModel}" />
    /// <seealso cref="IDepartmentBusinessLayerOperationsAsync" />
    public class DepartmentOperations : BusinessLayerOperations<Department, ReadDepartmentDTO>, IDepartmentBusinessLayerOperationsAsync
    {
        /// <summary>
        /// Typed builder taken from the container once; every validation, fetch and query delegate
        /// below calls through it, and it is null if the container's builder is not a
        /// DepartmentDataModelBuilder.
        /// </summary>
        private readonly DepartmentDataModelBuilder _departmentDataModelBuilder;

        // Keep for future use.
        [UsedImplicitly]
        private bool _isDisposed;

        /// <summary>
        /// Shared trace source for the type, so output from every instance appears under the
        /// DepartmentOperations full name.
        /// </summary>
        private static readonly TraceSource _traceSource = new TraceSource(typeof(DepartmentOperations).FullName);

        // Create persist filter and sort commands for all operations
        private static readonly string _filterCommandGetAllDepartmentsAsync = Utilities
            .GenerateFilterCommand((ReadDepartmentDTO d) => d.DepartmentID > 0);

        /// <summary>
        /// Built from the DepartmentID member in ascending order, the same key and direction
        /// GetAllDepartmentsAsync sorts by, so the attached command describes the order the caller
        /// actually receives.
        /// </summary>
        private static readonly string
            _sortCommandGetAllDepartmentsAsync = Utilities.GenerateSortCommand(StaticReflection.GetMemberName((ReadDepartmentDTO x) => x.DepartmentID),
                Globals.SortDirection.Ascending);

        /// <summary>
        /// The expression-bodied constructor passes the container to the base before the cast runs,
        /// so the base already holds it when the builder field is set.
        /// </summary>
        public DepartmentOperations(IBusinessOperationsDependencyContainer<Department, ReadDepartmentDTO> container) : base(container) => 
            _departmentDataModelBuilder = container.DataModelBuilder as DepartmentDataModelBuilder;

        /// <summary>
        /// Example: departmentID 3 builds a DTO with only DepartmentID = 3 for Read-context
        /// validation, then fetches where DepartmentID == 3; "3" is the text used with
        /// GenericFetchFailureMessage in both groups.
        /// </summary>
        public async Task<ReadDepartmentDTO> FetchDepartmentForDepartmentIDAsync(int departmentID)
        {
            // Both context delegates format the ID with InvariantCulture so the same digits appear
            // regardless of culture; the query group flags only a null result, not any field
            // values.
            var p = new QueryDataModelParameters<ReadDepartmentDTO>(_traceSource,
                () => _departmentDataModelBuilder.ValidateDataModelAsync(new ReadDepartmentDTO { DepartmentID = departmentID }, Globals.ValidationContext.Read),
                Globals.Messages.GenericFetchFailureMessage,
                Globals.Categories.DataModelOperations,
                () => departmentID.ToString(CultureInfo.InvariantCulture),
                () => _departmentDataModelBuilder.FetchAsync(department => department.DepartmentID == departmentID),
                queryResult => queryResult == null,
                Globals.Messages.GenericFetchFailureMessage,
                Globals.Categories.DataModelOperations,
                () => departmentID.ToString(CultureInfo.InvariantCulture), "Department for Department ID");

            // Returns the DTO produced by the base runner once it has executed this parameter set.
            return await QueryDataModelWithTracingAsync(p);
        }
        /// <summary>
        /// Lists every department without arguments; the attached filter command keeps rows with
        /// DepartmentID &gt; 0.
        /// </summary>
        public async Task<QueryResultsContainer<ReadDepartmentDTO>> GetAllDepartmentsAsync()
        {
            // With nothing to validate the first delegate is null; the context text is the type
            // name "Department", and a null or empty list is paired with the no-results message
            // rather than the fetch-failure one.
            var p = new QueryDataModelParameters<IEnumerable<ReadDepartmentDTO>>(_traceSource,
                null,
                Globals.Messages.GenericQueryFailureMessage,
                Globals.Categories.DataModelOperations,
                () => typeof(Department).Name,
                () => _departmentDataModelBuilder.QueryAllAsync(query => query.OrderBy(department => department.DepartmentID)),
                queryResult => queryResult == null || !queryResult.Any(),
                Globals.Messages.GenericFetchNoResultsMessage,
                Globals.Categories.DataModelOperations,
                () => typeof(Department).Name, "All Departments");

            // Packs the traced list with the static filter and sort commands through the
            // full-results factory, so callers get the data and its commands together.
            return QueryResultsContainer<ReadDepartmentDTO>.CreateForFullResultsQuery(await QueryDataModelWithTracingAsync(p),
                _filterCommandGetAllDepartmentsAsync, _sortCommandGetAllDepartmentsAsync);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
#pragma warning disable 0414
        protected override void Dispose(bool disposing)
        {
            // Marked first, so the flag is already true if the base disposal throws.
            _isDisposed = true;
            // Always forwards to the base with the same disposing value, leaving the base class to
            // release what it holds.
            base.Dispose(disposing);
        }
#pragma warning restore 0414
    }
}
