/*
 * Serves read access to Cause records as ReadCauseDTO objects: a single fetch by ID and a full
 * listing ordered by CauseID. Each method packs its validation, query and result-check delegates,
 * with messages and context strings, into a QueryDataModelParameters object and hands it to the
 * inherited QueryDataModelWithTracingAsync. The Cause-specific builder taken from the container at
 * construction is the shared instance state. The list result is wrapped with filter and sort
 * command strings that are built once for the type.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Obverel.API.Data.Models.Models.CauseModels;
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
    /// Cause domain entity. 
    /// </summary>
    /// <seealso cref="BusinessLayerOperations{TEntity, TDataModel}" />
    /// <seealso cref="ICauseBusinessLayerOperationsAsync" />
    public class CauseOperations : BusinessLayerOperations<Cause, ReadCauseDTO>, ICauseBusinessLayerOperationsAsync
    {
        /// <summary>
        /// Typed view of the container's data model builder, used for validation, single fetches
        /// and full queries; the as cast leaves it null when the container holds a builder of
        /// another type.
        /// </summary>
        private readonly CauseDataModelBuilder _causeDataModelBuilder;

        // Keep for future use.
        [UsedImplicitly]
        private bool _isDisposed;

        /// <summary>
        /// One TraceSource for the type, named by the full class name, shared by all instances and
        /// passed into every parameter set.
        /// </summary>
        private static readonly TraceSource _traceSource = new TraceSource(typeof(CauseOperations).FullName);

        // Create persist filter and sort commands for all operations
        private static readonly string _filterCommandGetAllCausesAsync = Utilities
            .GenerateFilterCommand((ReadCauseDTO d) => d.CauseID > 0);

        /// <summary>
        /// Sort command on the CauseID member, ascending, matching the OrderBy in GetAllCausesAsync
        /// so the returned list and the command attached to it agree.
        /// </summary>
        private static readonly string
            _sortCommandGetAllCausesAsync = Utilities.GenerateSortCommand(StaticReflection.GetMemberName((ReadCauseDTO x) => x.CauseID),
                Globals.SortDirection.Ascending);

        /// <summary>
        /// The cast happens only here, so the container must already carry a CauseDataModelBuilder
        /// when this object is constructed.
        /// </summary>
        public CauseOperations(IBusinessOperationsDependencyContainer<Cause, ReadCauseDTO> container) : base(container) => 
            _causeDataModelBuilder = container.DataModelBuilder as CauseDataModelBuilder;

        /// <summary>
        /// Example: for causeID 7, a DTO holding only CauseID = 7 is validated in the Read context,
        /// the builder fetches where CauseID == 7, and "7" is the context text on both failure
        /// paths.
        /// </summary>
        public async Task<ReadCauseDTO> FetchCauseForCauseIDAsync(int causeID)
        {
            // After the trace source come a validation group (delegate, message, category,
            // context) and a query group (delegate, null check, message, category, context), then
            // a label; InvariantCulture keeps the ID text independent of the thread culture.
            var p = new QueryDataModelParameters<ReadCauseDTO>(_traceSource,
                () => _causeDataModelBuilder.ValidateDataModelAsync(new ReadCauseDTO { CauseID = causeID }, Globals.ValidationContext.Read),
                Globals.Messages.GenericFetchFailureMessage,
                Globals.Categories.DataModelOperations,
                () => causeID.ToString(CultureInfo.InvariantCulture),
                () => _causeDataModelBuilder.FetchAsync(cause => cause.CauseID == causeID),
                queryResult => queryResult == null,
                Globals.Messages.GenericFetchFailureMessage,
                Globals.Categories.DataModelOperations,
                () => causeID.ToString(CultureInfo.InvariantCulture), "Cause for Cause ID");

            return await QueryDataModelWithTracingAsync(p);
        }
        /// <summary>
        /// Lists every Cause; an empty table still reaches the no-results check because the
        /// predicate tests !Any() as well as null.
        /// </summary>
        public async Task<QueryResultsContainer<ReadCauseDTO>> GetAllCausesAsync()
        {
            // The validation slot is null because there is no input to check, and the context text
            // is the type name "Cause" rather than an ID.
            var p = new QueryDataModelParameters<IEnumerable<ReadCauseDTO>>(_traceSource,
                null,
                Globals.Messages.GenericQueryFailureMessage,
                Globals.Categories.DataModelOperations,
                () => typeof(Cause).Name,
                () => _causeDataModelBuilder.QueryAllAsync(query => query.OrderBy(c => c.CauseID)),
                queryResult => queryResult == null || !queryResult.Any(),
                Globals.Messages.GenericFetchNoResultsMessage,
                Globals.Categories.DataModelOperations,
                () => typeof(Cause).Name, "All Causes");

            // Wraps the traced result through the full-results factory together with the static
            // filter and sort commands.
            return QueryResultsContainer<ReadCauseDTO>.CreateForFullResultsQuery(await QueryDataModelWithTracingAsync(p),
                _filterCommandGetAllCausesAsync, _sortCommandGetAllCausesAsync);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
#pragma warning disable 0414
        protected override void Dispose(bool disposing)
        {
            // Set before the base call, so it reads true even if base disposal throws.
            _isDisposed = true;
            // Passes the same disposing value on so the base class decides what to release.
            base.Dispose(disposing);
        }
#pragma warning restore 0414
    }
}
