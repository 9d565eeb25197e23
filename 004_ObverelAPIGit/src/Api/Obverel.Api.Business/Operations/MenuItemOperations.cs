using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Obverel.API.Data.Models.Models.MenuItemModels;
using ObveRel.Common;
using Obverel.DataModels;
using Obverel.DataModels.DTOs;
using Obverel.Domain.Common.Validation;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Properties;
using Obverel.Domain.Common.Reflection;
using Obverel.Domain.Common.Utilities;
using Obverel.Domain.DataAccess;
using Obverel.Resources.Globalization;
using ObveRel.Common;

namespace Obverel.BusinessLogic
{
    /// <summary>
    /// Class <see cref="MenuItemOperations" /> provides logic to retrieve Menu Item data.
    /// </summary>
    public class MenuItemOperations : BusinessLayerOperations<MenuItem, ReadMenuItemDTO>, IMenuItemBusinessLayerOperationsAsync
    {
        #region Fields

        // This filter ensures that results are not returned without keys. It is here primarily as an illustration
        private static readonly string _filterCommandGetAllMenuItemAsync = Utilities.GenerateFilterCommand<ReadMenuItemDTO>((d) => d.MenuItemID > 0);
        private readonly MenuItemDataModelBuilder _menuItemDataModelBuilder;
        /// <summary>
        /// This sort command is the default sorting applied to full result set queries for every read all menu item query, unless overridden.
        /// </summary>
        private static readonly string _sortCommandGetAllMenuItemAsync = Utilities.GenerateSortCommand(StaticReflection.GetMemberName<ReadMenuItemDTO>((x) => x.MenuItemID), Globals.SortDirection.Ascending);

        /// <summary>
        /// For tracing/debugging/instrumentation purposes.
        /// </summary>
        private static readonly TraceSource _traceSource = new TraceSource(typeof(MenuItemOperations).FullName);
        #endregion

        #region Constructor

        public MenuItemOperations(IBusinessOperationsDependencyContainer<MenuItem, ReadMenuItemDTO> container)
            : base(container)
        {
            _menuItemDataModelBuilder = container.DataModelBuilder as MenuItemDataModelBuilder;
        }

        #endregion

        #region Interface Methods

        /// <summary>
        /// This method returns a Menu Item for a MenuItemID
        /// </summary>
        /// <param name="menuItemID">The MenuItemID for the entity being requested.</param>
        /// <returns>A <see cref="Task{ReadMenuItemDTO}"/> representing the Menu Item requested in the parameters. </returns>
        public async Task<ReadMenuItemDTO> FetchMenuItemForMenuItemIDAsync(int menuItemID)
        {
            var queryParameters = new QueryDataModelParameters<ReadMenuItemDTO>(_traceSource,
                () => _menuItemDataModelBuilder.ValidateDataModelAsync(
                    new ReadMenuItemDTO { MenuItemID = menuItemID },
                    Globals.ValidationContext.FetchValidationContext),
                ApplicationResourceManager.ResourceString.FAILED_ENTITY_QUERY_MESSAGE,
                DTOValidationResult.Categories.NotFound,
                () => menuItemID.ToString(CultureInfo.InvariantCulture),
                () => _menuItemDataModelBuilder.FetchAsync(entity => entity.RecordID == menuItemID),
                (queryResult) => queryResult == null,
                ApplicationResourceManager.ResourceString.FAILED_ENTITY_QUERY_MESSAGE,
                DTOValidationResult.Categories.NotFound,
                () => menuItemID.ToString(CultureInfo.InvariantCulture),
                "Menu Item for Menu Item ID");

            return await QueryDataModelWithTracingAsync(queryParameters);
        }

        /// <summary>
        /// This method returns all Menu Items
        /// </summary>
        /// <returns>A <see cref="QueryResultsContainer{ReadMenuItemDTO}"/>, wrapped in a <see cref="Task"/>, representing all the menu items. </returns>
        public async Task<QueryResultsContainer<ReadMenuItemDTO>> GetAllMenuItemsAsync()
        {
            var queryParameters = new QueryDataModelParameters<IEnumerable<ReadMenuItemDTO>>(_traceSource,
                null,
                ApplicationResourceManager.ResourceString.MALFORMED_INPUT_PARAMETERS_TO_OPERATION,
                DTOValidationResult.Categories.NotFound,
                () => typeof(MenuItem).Name,
                () => _menuItemDataModelBuilder.QueryAllAsync(query => query.OrderBy(entity => entity.RecordID)),
                (queryResult) => queryResult == null || !queryResult.Any(),
                ApplicationResourceManager.ResourceString.NO_RESULTS_FOR_ENTITY_LIST_QUERY_MESSAGE,
                DTOValidationResult.Categories.NotFound,
                () => typeof(MenuItem).Name,
                "All Menu Items");

            return QueryResultsContainer<ReadMenuItemDTO>.CreateForFullResultsQuery(
                await QueryDataModelWithTracingAsync(queryParameters), _filterCommandGetAllMenuItemAsync, _sortCommandGetAllMenuItemAsync);
        }

        #endregion


        #region IDisposable Support
        [UsedImplicitly]
        private bool _isDisposed;

        protected override void Dispose(bool disposing)
        {
            _isDisposed = true;

            base.Dispose(disposing);

        }

        #endregion
    }
}
