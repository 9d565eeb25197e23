/*
 * Manages per-user bookmarks keyed by a Guid Id. Callers identify users by their string UserId,
 * and each query reaches the numeric Users.UserNbr through a join or lookup before touching
 * Bookmarks. DisplayOrder holds each bookmark's position and is exposed to the model as Order,
 * while Title is exposed as Text.
 */
using Dapper;
using Obverel.Domain.DataAccess;
using Obverel.Domain.Models.Menus;
using Obverel.Domain.DataAccess.Repository.Menus.interfaces;
using Microsoft.Extensions.Logging;
using System.Data;

namespace Obverel.Domain.DataAccess.Repository.Menus
{
    public class BookmarksRepository : DapperRepository, IBookmarksRepository
    {
        public BookmarksRepository(IDbConnection connection, ILogger<BookmarksRepository> logger)
            : base(connection, logger) { }

        public Task<IEnumerable<UserBookmark>> GetForUser(string userId)
        {
            // The aliases Text and Order line the columns up with the UserBookmark property names
            // for Dapper mapping.
            var sqlstring = Compile(new SqlKata.Query("Bookmarks AS b")
                                .Select("b.Id", "b.Url", "b.Title AS Text", "b.DisplayOrder AS Order")
                                .Join("Users AS u", "u.UserNbr", "b.UserNbr")
                                .Where("u.UserId", userId));

            return _connection.QueryAsync<UserBookmark>(sqlstring.Sql, sqlstring.NamedBindings);
        }

        public Task<Guid> Save(string userId, UserBookmark bookmark)
        {
            // Upserts by Id. An existing Id only gets its Title changed, and only when it belongs
            // to userId; Url and position stay as they are. If the Id belongs to another user,
            // nothing is updated, @InsertedId stays empty and the scalar read yields Guid.Empty. A
            // new bookmark goes last: with orders 0, 1, 2 it gets 3, and a user's first bookmark
            // gets ISNULL(-1) + 1 = 0.
            return _connection.ExecuteScalarAsync<Guid>(@"
DECLARE @InsertedId TABLE(Id [UNIQUEIDENTIFIER] NOT NULL);
IF EXISTS (SELECT * FROM Bookmarks WHERE Id = @Id)
BEGIN
    UPDATE b
        SET b.Title = @Text
        OUTPUT [INSERTED].[Id] INTO @InsertedId
        FROM Bookmarks b
        INNER JOIN Users u ON b.UserNbr = u.UserNbr
        WHERE b.Id = @Id AND u.UserId = @userId
END
ELSE
BEGIN
    DECLARE @UserNumber INT
    SELECT @UserNumber = UserNbr FROM Users u WHERE u.UserId = @userId
    DECLARE @NewOrder INT
    SELECT @NewOrder = ISNULL(MAX(DisplayOrder), -1) FROM Bookmarks WHERE UserNbr = @UserNumber
    SET @NewOrder = @NewOrder + 1
    INSERT INTO Bookmarks (Id, UserNbr, Url, Title, DisplayOrder)
        OUTPUT [INSERTED].[Id] INTO @InsertedId
        SELECT @Id, @UserNumber, @Url, @Text, @NewOrder 
END
SELECT TOP 1 [Id] FROM @InsertedId;
", new { userId, bookmark.Id, bookmark.Url, bookmark.Text, bookmark.Order });
        }

        public Task Delete(string userId, Guid id)
        {
            // The Id and UserId filters sit in the join condition, so only a bookmark owned by
            // that user is removed. A non-matching id deletes nothing and does not raise an error.
            return _connection.ExecuteAsync(@"DELETE Bookmarks
            FROM Bookmarks b
                INNER JOIN Users u
                ON u.UserNbr = b.UserNbr
            AND b.Id = @Id AND u.UserId = @UserId", new { Id = id, UserId = userId });
        }

        public async Task<IEnumerable<UserBookmark>> Reorder(string userId, List<Guid> bookmarkOrder)
        {
            // Resolves the user's numeric key once for the update loop. An unknown user gives 0.
            var userNbr = await _connection.ExecuteScalarAsync<int>(@"
                DECLARE @UserNbr INT
                SELECT UserNbr FROM Users WHERE UserID = @UserId",
                new { UserId = userId });

            var orderToAssign = 0;
            // List position becomes DisplayOrder, 0 through n-1. Ids not owned by the user match
            // no row because of the UserNbr filter. Bookmarks left out of the list keep their old
            // order values.
            foreach (var bookmark in bookmarkOrder)
            {
                await _connection.ExecuteAsync(@"UPDATE BookMarks SET DisplayOrder = @DisplayOrder WHERE Id = @BookmarkId AND UserNbr = @UserNbr",
                    new { BookmarkId = bookmark, DisplayOrder = orderToAssign, UserNbr = userNbr });
                orderToAssign++;
            }

            // Returns the user's full list in its new order, so the caller sees the stored result.
            return await _connection.QueryAsync<UserBookmark>("SELECT [Id], [Url], [Title] AS [Text], [DisplayOrder] AS [Order] FROM BookMarks WHERE UserNbr = @UserNbr ORDER BY DisplayOrder", new
            {
                UserNbr = userNbr,
            });
        }
    }
}
