/*
 * Adds to the generic data model operations for menu items a lookup by integer ID and a call
 * returning all menu items in a results container.
 */
using ObveRel.Common;
using Obverel.API.Data.Models.Models.MenuItemModels;
using Obverel.DataModels.DTOs;
using System;
using System.Threading.Tasks;

namespace Obverel.BusinessLogic
{
    public interface IMenuItemBusinessLayerOperationsAsync : IDataModelOperationsAsync<MenuItem, ReadMenuItemDTO>, IDisposable
    {
        Task<ReadMenuItemDTO> FetchMenuItemForMenuItemIDAsync(int menuItemID);

        Task<QueryResultsContainer<ReadMenuItemDTO>> GetAllMenuItemsAsync();
    }
}
