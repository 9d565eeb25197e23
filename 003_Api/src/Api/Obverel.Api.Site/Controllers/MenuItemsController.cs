/*
 * Provides read-only HTTP access to menu items on top of the generic BaseEntityQueryController.
 * The controller has two GET endpoints, one for a single item by its integer ID and one for the
 * full list. Both hand their work to base-class helpers and pass their own method name as the
 * tracing step name. Any exception is turned into an HTTP error by GenerateHttpResponseException,
 * tagged with EntityName.MenuItem. The class keeps no state of its own; the constructor only
 * forwards the logger and query operations to the base.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;

using Obverel.BusinessLogic;
using Obverel.DataModels.DTOs;
using Obverel.Domain.Common.Globals;
using ExtensionMethods = Obverel.Domain.Common.ExtensionMethods.ExtensionMethods;
using Obverel.Resources.Globalization;
using Utilities = Obverel.Domain.Common.Utilities.Utilities;
using Obverel.Domain.Common.Validation;
using Microsoft.Extensions.Logging;
using Obverel.API.Infrastructure;
using Obverel.API.Security;
using Obverel.API.Data.Models.Models.MenuItemModels;

namespace Obverel.API.Controllers
{
    [APIAuthorization] 
    public class MenuItemsController : BaseEntityQueryController<MenuItem, int, ReadMenuItemDTO>
    {
        /// <summary>
        /// The query operations are the generic entity interface keyed by int; no
        /// menu-item-specific service is injected.
        /// </summary>
        public MenuItemsController(ILogger<MenuItemsController> logger, IEntityQueryOperations<MenuItem, int, ReadMenuItemDTO> entityQueryOperations) : base(logger, entityQueryOperations)
        {}

        /// <summary>
        /// The ID comes from the route segment and is bound as an int, so a non-numeric segment
        /// does not reach this action.
        /// </summary>
        [HttpGet, Route("v1/menuItems/{menuItemID}")]
        [RequestLoggingFilter, MethodSummary(ApplicationResourceManager.ResourceString.MethodSummaryMenuItemGetDTOForEntityWithIDAsync), MethodImplementationNotes(ApplicationResourceManager.ResourceTextFile.MethodNotesMenuItemGetDTOForEntityWithIDAsync), ParameterDescription("menuItemID", ApplicationResourceManager.ResourceString.ParameterDescriptionMenuItemGetDTOForEntityWithIDAsync)]
        public async Task<ReadMenuItemDTO> GetMenuItemForMenuItemIDAsync(int menuItemID)
        {
            try
            {
                // The base helper fetches the DTO for this ID, and the method name is passed as
                // the tracing step name.
                return await FetchEntityDTOInstanceForSpecifiedEntityIDWithTracingAndDisposalAsync(menuItemID, nameof(GetMenuItemForMenuItemIDAsync));
            }
            catch (Exception caughtException)
            {
                // Every failure, not-found included, is reported with the generic fatal resource
                // string for the MenuItem entity.
                throw GenerateHttpResponseException(ApplicationResourceManager.ResourceString.ApiFatalException, Globals.EntityName.MenuItem, null, caughtException);
            }
        }

        [HttpGet, Route("v1/menuItems/")]
        [RequestLoggingFilter, MethodSummary(ApplicationResourceManager.ResourceString.MethodSummaryMenuItemGetDTOForEntityAsync), MethodImplementationNotes(ApplicationResourceManager.ResourceTextFile.MethodNotesMenuItemGetDTOForEntityAsync)]
        public async Task<ObveRel.Common.QueryResultsContainer<ReadMenuItemDTO>> GetAllMenuItemsAsync()
        {
            try
            {
                // No query or paging values come from the request; all three leading arguments are
                // passed as null.
                return await GetAllEntityDTOInstanceWithTracingAndDisposalAsync(null, null, null, nameof(GetAllMenuItemsAsync));
            }
            catch (Exception caughtException)
            {
                throw GenerateHttpResponseException(ApplicationResourceManager.ResourceString.ApiFatalException, Globals.EntityName.MenuItem, null, caughtException);
            }
        }
    }
}
