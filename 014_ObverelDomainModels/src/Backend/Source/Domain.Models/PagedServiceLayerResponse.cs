/*
 * Carries one page of entities together with metadata that places that page within the full result
 * set. Data and the Information list come from the generic service response. AddPagingInformation
 * works out the page count from a total item count and a page size, taken either from a filter or
 * passed in directly, and both overloads apply the same rules. The AddInfo overloads hide the base
 * ones so that chained calls keep returning the paged type.
 */
using System.Collections.Generic;
using System.Linq;

using Obverel.Domain.Models.Filters;

namespace Obverel.Domain.Models;

/// <summary>
/// Page numbers start at 1, so a result that fits on one page is both the first and the last page.
/// </summary>
public class PagingInformation
{
    public int CurrentPage { get; set; }
    public int NumberOfItems { get; set; }
    public int NumberOfPages { get; set; }
    /// <summary>
    /// This is an equality test, so a CurrentPage beyond NumberOfPages reports false.
    /// </summary>
    public bool IsLastPage => CurrentPage == NumberOfPages;
    public bool IsFirstPage => CurrentPage == 1;
    public int PageSize { get; set; }
}

public class PagedServiceLayerResponse<TEntity> : ServiceLayerResponse<IEnumerable<TEntity>>
{
    public PagedServiceLayerResponse()
    {
    }

    public PagedServiceLayerResponse(IEnumerable<TEntity> data)
    {
        Data = data;
    }

    public PagedServiceLayerResponse(IEnumerable<TEntity> data, PagingInformation pagingInformation)
    {
        Data = data;
        PagingInformation = pagingInformation;
    }

    public PagedServiceLayerResponse(PagingInformation pagingInformation)
    {
        PagingInformation = pagingInformation;
    }

    /// <summary>
    /// Stays null until a constructor or AddPagingInformation assigns it.
    /// </summary>
    public PagingInformation? PagingInformation { get; set; }

    /// <summary>
    /// Returns the first item of Data, or the default of TEntity when Data is null or empty.
    /// </summary>
    public TEntity Entity => Data is not null ? Data.FirstOrDefault()! : default!;

    /// <summary>
    /// Declared with new so that a chain keeps the paged type; the message becomes the Description
    /// of a fresh I.
    /// </summary>
    public new PagedServiceLayerResponse<TEntity> AddInfo<I>(string message) where I : Information, new()
    {
        Information.Add(new I() { Description = message });
        return this;
    }

    public new PagedServiceLayerResponse<TEntity> AddInfo<I>() where I : Information, new() => AddInfo<I>(null);

    public PagedServiceLayerResponse<TEntity> AddInfo(IEnumerable<Information> info)
    {
        Information.AddRange(info);
        return this;
    }

    public PagedServiceLayerResponse<TEntity> AddPagingInformation<TSortOptions>(int numberOfItems, FilterBase<TSortOptions> filter) where TSortOptions : System.Enum
    {
        // A page size of zero means no paging: everything counts as one page, and PageSize is set
        // to the item count.
        if (filter.PageSize == 0)
        {
            PagingInformation = new PagingInformation
            {
                CurrentPage = filter.PageNumber,
                NumberOfItems = numberOfItems,
                NumberOfPages = 1,
                PageSize = numberOfItems
            };
        }
        else
        {
            // Ceiling division. For example, 25 items with a page size of 10 gives (25+9)/10 = 3
            // pages.
            var numberOfPages = (numberOfItems + filter.PageSize - 1) / filter.PageSize;
            // Zero items give 0 pages, which is raised to 1 so that an empty result still reports
            // one page.
            PagingInformation = new PagingInformation
            {
                CurrentPage = filter.PageNumber,
                NumberOfItems = numberOfItems,
                NumberOfPages = numberOfPages != 0 ? numberOfPages : 1,
                PageSize = filter.PageSize
            };
        }
        return this;
    }

    /// <summary>
    /// Same rules as the filter overload, but the size and page number are passed in directly.
    /// </summary>
    public PagedServiceLayerResponse<TEntity> AddPagingInformation(int numberOfItems, int pageSize, int pageNumber)
    {
        if (pageSize == 0)
        {
            PagingInformation = new PagingInformation
            {
                CurrentPage = pageNumber,
                NumberOfItems = numberOfItems,
                NumberOfPages = 1,
                PageSize = numberOfItems
            };
        }
        else
        {
            // For example, 20 items with a page size of 10 gives (20+9)/10 = 2 pages, with no
            // partial page.
            var numberOfPages = (numberOfItems + pageSize - 1) / pageSize;
            PagingInformation = new PagingInformation
            {
                CurrentPage = pageNumber,
                NumberOfItems = numberOfItems,
                NumberOfPages = numberOfPages != 0 ? numberOfPages : 1,
                PageSize = pageSize
            };
        }
        return this;
    }
}
