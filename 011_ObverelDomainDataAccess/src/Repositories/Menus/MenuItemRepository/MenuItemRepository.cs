/*
 * Reads menu items and user-visible custom menu options and toggles an option's active state.
 * Queries are built with SqlKata and compiled by the inherited Compile before Dapper runs them.
 * Options store an Inactive bit, so every read or write inverts it to present an Active flag.
 */
using Dapper;
using Obverel.Domain.DataAccess.Repository.Common.Interfaces;
using Obverel.Domain.DataAccess.Repository.Menus.interfaces;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models.Restrictions;
using Obverel.Domain.Models.Menus;
using Microsoft.Extensions.Logging;
using System.Data;
using Obverel.Domain.DataAccess.QueryBuilder;
using Obverel.Domain.DataAccess.Models.Menus;
using Obverel.Domain.DataAccess;

namespace Obverel.Domain.DataAccess.Repository.Menus
{
    public class MenuItemRepository : DapperRepository, IMenuItemRepository, IActivatable
    {
        public MenuItemRepository(IDbConnection connection, ILogger<MenuItemRepository> logger) : base(connection, logger)
        {
        }

        public Task<ViewMenuItem> GetForMenuId(int menuId)
        {
            // Returns the first MenuItems row for the id, or null when there is none.
            var sqlstring = Compile(new SqlKata.Query("MenuItems").Select("*")
                .Where("MenuId", menuId));

            return _connection.QueryFirstOrDefaultAsync<ViewMenuItem>(sqlstring.Sql, sqlstring.NamedBindings);
        }

        public async Task<IEnumerable<MenuOption>> GetCustomMenuItems(string initiatingUserId)
        {
            // ~ on a bit inverts it, so Inactive 1 reads as Active 0. AddRestrictions limits rows
            // using the CustomLinks entity type keyed on MenuOptionId for the initiating user.
            var sqlstring = Compile(
                new SqlKata.Query("MenuOptions AS mo")
                    .Select("mo.{MenuLabel,MenuUrl,DisplayOrder}")
                    .SelectRaw("~[mo].[Inactive] AS Active")
                    .AddRestrictions(RestrictedEntityType.CustomLinks, "mo.MenuOptionId", initiatingUserId)
                );

            var items = await _connection.QueryAsync<MenuOption>(sqlstring.Sql, sqlstring.NamedBindings);
            // The projection is deferred: labels are decoded in place on the returned objects when
            // the result is enumerated, not when the query runs.
            return items.Select(mo =>
            {
                mo.MenuLabel = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(mo.MenuLabel);
                return mo;
            });
        }

        public async Task<bool> SetActiveStatus(int id, bool isActive, string initiatingUserId)
        {
            // Writes the inverse of isActive into Inactive and stamps the updating user and local
            // server time.
            var sqlstring = Compile(
                new SqlKata.Query("MenuOptions")
                    .AsUpdate(new { Inactive = isActive == false ? true : false, RecordUpdatedByUserId = initiatingUserId, RecordUpdatedDate = DateTime.Now })
                    .Where("MenuOptionID", id)
                );
            await _connection.ExecuteAsync(sqlstring.Sql, sqlstring.NamedBindings);

            // Reads the stored state back as 1 ^ Inactive. For example, isActive true stores
            // Inactive 0, and 1 ^ 0 = 1 returns true. A nonexistent id updates nothing, and the
            // empty scalar reads as false.
            sqlstring = Compile(
                new SqlKata.Query("MenuOptions")
                    .SelectRaw("1 ^ Inactive")
                    .Where("MenuOptionID", id)
                );
            return await _connection.ExecuteScalarAsync<bool>(sqlstring.Sql, sqlstring.NamedBindings);
        }
    }
}
