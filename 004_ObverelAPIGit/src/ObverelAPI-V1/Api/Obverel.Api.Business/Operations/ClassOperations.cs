/*
 * Serves read access to Class records as ReadClassDTO objects: one record by ClassID or all
 * records ordered by ClassID. Both methods build a QueryDataModelParameters bundle of delegates,
 * messages, categories and context strings and run it through the inherited
 * QueryDataModelWithTracingAsync. The ClassDataModelBuilder pulled from the container in the
 * constructor is the only per-instance state those delegates share. The full listing is returned
 * inside a QueryResultsContainer with filter and sort command strings computed once when the type
 * initializes.
 */
using ObveRel.Common;
using Obverel.API.Data.Models.Models.ClassModels;
using Obverel.API.BusinessLayer.DataModelBuilder;
using Obverel.DataModels.DTOs;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Reflection;
using Obverel.Domain.Common.Utilities;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Obverel.BusinessLogic
{
    /// <summary>
    /// Implements the <see cref="BusinessLayerOperations{TEntity, TDataModel}" /> abstract class to provide the business logic necessary for handling operations on the 
    /// Class domain entity. 
    /// </summary>
    /// <seealso cref="BusinessLayerOperations{TEntity, TDataModel}" />
    /// <seealso cref="IClassBusinessLayerOperationsAsync" />
    public class ClassOperations : BusinessLayerOperations<Class, ReadClassDTO>, IClassBusinessLayerOperationsAsync
    {
        /// <summary>
        /// Holds the container's builder cast to ClassDataModelBuilder; every query delegate in
        /// this class calls through it, and a builder of another type would leave it null.
        /// </summary>
        private readonly ClassDataModelBuilder _classDataModelBuilder;

        // Keep for future use.
        [UsedImplicitly]
        private bool _isDisposed;

        /// <summary>
        /// Static, so all ClassOperations instances log through the same source named after the
        /// full type name.
        /// </summary>
        private static readonly TraceSource _traceSource = new TraceSource(typeof(ClassOperations).FullName);

        // Create persist filter and sort commands for all operations
        private static readonly string _filterCommandGetAllClassesAsync = Utilities
            .GenerateFilterCommand((ReadClassDTO d) => d.ClassID > 0);

        /// <summary>
        /// Ascending sort command on the ClassID member, kept in step with the OrderBy used by
        /// GetAllClassesAsync.
        /// </summary>
        private static readonly string
            _sortCommandGetAllClassesAsync = Utilities.GenerateSortCommand(StaticReflection.GetMemberName((ReadClassDTO x) => x.ClassID),
                Globals.SortDirection.Ascending);

        /// <summary>
        /// The base class receives the whole container, while this class keeps only the typed
        /// builder it needs for its own queries.
        /// </summary>
        public ClassOperations(IBusinessOperationsDependencyContainer<Class, ReadClassDTO> container) : base(container) => 
            _classDataModelBuilder = container.DataModelBuilder as ClassDataModelBuilder;

        /// <summary>
        /// Example: classID 12 yields a ReadClassDTO with ClassID = 12 for Read-context validation,
        /// then a fetch where ClassID == 12, with "12" as the context text if either step fails.
        /// </summary>
        public async Task<ReadClassDTO> FetchClassForClassIDAsync(int classID)
        {
            // The lambda parameter is named classEntity because class is a reserved word; a null
            // fetch result is the only case this check flags.
            var p = new QueryDataModelParameters<ReadClassDTO>(_traceSource,
                () => _classDataModelBuilder.ValidateDataModelAsync(new ReadClassDTO { ClassID = classID }, Globals.ValidationContext.Read),
                Globals.Messages.GenericFetchFailureMessage,
                Globals.Categories.DataModelOperations,
                () => classID.ToString(CultureInfo.InvariantCulture),
                () => _classDataModelBuilder.FetchAsync(classEntity => classEntity.ClassID == classID),
                queryResult => queryResult == null,
                Globals.Messages.GenericFetchFailureMessage,
                Globals.Categories.DataModelOperations,
                () => classID.ToString(CultureInfo.InvariantCulture), "Class for Class ID");

            // Awaits the base tracing runner so the validation and fetch delegates run inside it,
            // in that order of grouping.
            return await QueryDataModelWithTracingAsync(p);
        }
        /// <summary>
        /// Returns all classes, not filtered by any argument; the filter command attached
        /// afterwards keeps rows with ClassID &gt; 0.
        /// </summary>
        public async Task<QueryResultsContainer<ReadClassDTO>> GetAllClassesAsync()
        {
            // No validation delegate is given since there is no input, and both context delegates
            // yield the type name "Class"; a null or empty list pairs with
            // GenericFetchNoResultsMessage.
            var p = new QueryDataModelParameters<IEnumerable<ReadClassDTO>>(_traceSource,
                null,
                Globals.Messages.GenericQueryFailureMessage,
                Globals.Categories.DataModelOperations,
                () => typeof(Class).Name,
                () => _classDataModelBuilder.QueryAllAsync(query => query.OrderBy(c => c.ClassID)),
                queryResult => queryResult == null || !queryResult.Any(),
                Globals.Messages.GenericFetchNoResultsMessage,
                Globals.Categories.DataModelOperations,
                () => typeof(Class).Name, "All Classes");

            // The awaited list, possibly whatever the runner yields on a failed check, goes
            // straight into the full-results factory with the two static command strings.
            return QueryResultsContainer<ReadClassDTO>.CreateForFullResultsQuery(await QueryDataModelWithTracingAsync(p),
                _filterCommandGetAllClassesAsync, _sortCommandGetAllClassesAsync);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
#pragma warning disable 0414
        protected override void Dispose(bool disposing)
        {
            // Recorded before chaining so the flag stays set even if the base disposal throws.
            _isDisposed = true;
            // Chained with the caller's disposing value so base cleanup still runs.
            base.Dispose(disposing);
        }
#pragma warning restore 0414
    }
}
