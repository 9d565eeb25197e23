/*
 * Reads and writes knowledge base articles and categories over an IDbConnection with Dapper, using
 * raw SQL for single-row reads and the category insert, and SqlKata queries compiled by the
 * inherited Compile for the article update and paged category search. Article title, text and
 * keywords are decoded with LegacyEncoding.StringAsDoubledApostropheHtml on read, and the title is
 * encoded on update. Paged category search chains GetBaseCategoriesQuery, AddFilters and AddPaging
 * in GetFilteredAndPagedQuery, and its results go through a transform that nulls nameless rows.
 */
#nullable enable
namespace Obverel.Domain.DataAccess.Repository.KnowledgeBase;

using System;
using System.Data;
using System.Threading.Tasks;
using Dapper;
using ExtensionMethods;
using Obverel.Domain.DataAccess.Models.KnowledgeBase;
using Obverel.Domain.DataAccess.Repository.KnowledgeBase.Interfaces;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.KnowledgeBase;
using global::Microsoft.Extensions.Logging;
using SqlKata;

public class KnowledgeBaseRepository : DapperRepository, IKnowledgeBaseRepository
{
    public KnowledgeBaseRepository(IDbConnection connection, ILogger<KnowledgeBaseRepository> logger)
        : base(connection, logger)
    {
    }

    #region Articles

    public async Task<KnowledgeBaseArticle?> GetArticle(int id)
    {
        var article = await _connection.QuerySingleOrDefaultAsync<KnowledgeBaseArticle>(
            "SELECT ArticleNbr AS Id, ArticleTitle AS Title, ArticleText AS Text, Keywords, CategoryID AS CategoryId, SubCategoryID AS SubCategoryId, Private AS IsPrivate, IsRichText, CreatedBy, CreatedDate, ModifiedBy, ModifiedDate FROM KbArticles WHERE ArticleNbr = @id",
            new { id });

        // A missing row returns null; any found row is returned as a decoded copy.
        return article == null ? null : DecodeArticle(article);
    }

    /// <summary>
    /// Accepts a nullable argument but dereferences it with !, so callers pass only a non-null
    /// article, as GetArticle does after its check. Title, Text and Keywords are decoded; the other
    /// fields are copied unchanged.
    /// </summary>
    private KnowledgeBaseArticle DecodeArticle(KnowledgeBaseArticle? article)
    {
        return new KnowledgeBaseArticle()
        {
            Id = article!.Id,
            Title = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(article.Title!),
            CategoryId = article.CategoryId,
            SubCategoryId = article.SubCategoryId,
            IsPrivate = article.IsPrivate,
            Text = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(article.Text),
            Keywords = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(article.Keywords),
            IsRichText = article.IsRichText,
            CreatedBy = article.CreatedBy,
            CreatedDate = article.CreatedDate,
            ModifiedBy = article.ModifiedBy,
            ModifiedDate = article.ModifiedDate,
        };
    }

    /// <summary>
    /// Updates only title, category, subcategory, privacy and the modified stamp of the matching
    /// article; text and keywords are left untouched.
    /// </summary>
    public async Task UpdateArticleArchiveFields(ArchiveKnowledgeBaseArticle article, string initiatingUser)
    {
        var q = new Query("KbArticles")
            .Where("ArticleNbr", article.Id)
            .AsUpdate(new
            {
                ArticleTitle = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(article.Title),
                CategoryId = article.CategoryId,
                SubCategoryId = article.SubCategoryId,
                Private = article.IsPrivate,
                ModifiedBy = initiatingUser,
                ModifiedDate = DateTime.Now,
            });
        var result = Compile(q);
        await _connection.ExecuteAsync(result.Sql, result.NamedBindings);
    }
    #endregion

    #region Categories

    public Task<KnowledgeBaseCategory?> GetCategory(int id)
    {
        // Returns null when no category has this id; the Name column is returned as stored.
        return _connection.QuerySingleOrDefaultAsync<KnowledgeBaseCategory>(
            @"SELECT CategoryID AS Id, Category As Name, DisplayOrder, CreatedBy, CreatedDate, ModifiedBy, ModifiedDate, OrganizationId  FROM KbCategories WHERE CategoryID = @id",
            new { id });
    }

    public async Task<Paged<KnowledgeBaseCategory?>> GetCategoriesPaged(KnowledgeBaseCategoryFilter filter)
    {
        var query = GetFilteredAndPagedQuery(filter);
        var result = Compile(query);

        // The transform turns rows with a null or empty Name into null entries in the page.
        return await _connection.QueryPagedResourceAsync<KnowledgeBaseCategory?>(
                result,
                (resource) => !string.IsNullOrEmpty(resource.Name) ? resource : null);
    }

    private static Query GetBaseCategoriesQuery()
    {
        // Selects only Id and Name, so the other category fields stay at their defaults in paged
        // results.
        return new Query("KbCategories AS C")
            .Select("C.CategoryID AS Id", "C.Category AS Name");
    }

    /// <summary>
    /// The return value of the chain is discarded, so the filters take effect only if the helpers
    /// add their conditions to queryDefinition itself. The name value is encoded to match the
    /// stored text.
    /// </summary>
    private static void AddFilters(KnowledgeBaseCategoryFilter filter, Query queryDefinition)
    {
        queryDefinition
            .DefaultIntFilter(filter.Id, "CategoryID")
            .DefaultStringFilter(
                filter.Name,
                "Category",
                LegacyEncoding.StringAsDoubledApostropheHtml.Encode);
    }

    private static Query GetFilteredAndPagedQuery(KnowledgeBaseCategoryFilter filter)
    {
        var query = GetBaseCategoriesQuery();
        AddFilters(filter, query);

        // Filters are applied before paging, so the total and the page both reflect the filtered
        // set.
        return query.AddPaging(filter);
    }

    public async Task<int> CreateCategory(CreateKnowledgeBaseCategory category, string initiatingUserId)
    {
        // OUTPUT INSERTED.CategoryId makes the new id the scalar result. The created date comes
        // from the database server's GetDate(), not the application clock used by the other
        // writes.
        return await _connection.ExecuteScalarAsync<int>(
            @"
                INSERT INTO [KbCategories]
                    ([Category], [DisplayOrder], [OrganizationId], [CreatedBy], [CreatedDate])
                    OUTPUT [INSERTED].[CategoryId]
                    VALUES (@name, @displayOrder, @organizationId, @initiatingUserId, GetDate())
                ",
            new
            {
                name = category.Name,
                displayOrder = category.DisplayOrder,
                organizationId = category.OrganizationId,
                initiatingUserId = initiatingUserId,
            });
    }
    #endregion
}
