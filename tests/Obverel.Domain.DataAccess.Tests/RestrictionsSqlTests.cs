using Microsoft.Extensions.Logging.Abstractions;
using Obverel.Domain.DataAccess.Repository;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Restrictions;
using Xunit;

namespace Obverel.Domain.DataAccess.Tests;

public class RestrictionsSqlTests
{
    // GetRestrictionsInteractor lists every restriction sorted by RestrictionSortOptions.Restriction: the search must
    // order by a column its query selects.
    [Fact]
    public async Task SearchSortedByRestrictionOrdersByTheItemId()
    {
        var db = new FakeConnection();
        var repository = new RestrictionsRepository(db, NullLogger<RestrictionsRepository>.Instance);

        // The page size is large enough to list every restriction on one page.
        await repository.Search(new RestrictionFilter
        {
            EntityType = RestrictedEntityType.IssueType,
            Sort = new Sort<RestrictionSortOptions>(RestrictionSortOptions.Restriction, SortDirection.Ascending),
            PageNumber = 1,
            PageSize = 10000
        });

        // The Restriction sort option maps to the selected ItemId column.
        Assert.Contains("ORDER BY [ItemId]", db.Last.CommandText);
    }

    // Reads, deletes and access checks look a subtype's restrictions up as "SubType-1" .. "SubType-4".
    [Fact]
    public async Task ARestrictionOnASubtypeIsSavedUnderTheNameItsReadsLookFor()
    {
        var db = new FakeConnection();
        var repository = new RestrictionsRepository(db, NullLogger<RestrictionsRepository>.Instance);

        await repository.SaveRestriction(RestrictedEntityType.SubType1, "4", RestrictedToType.Group, "helpdesk", "admin");

        Assert.Contains("INSERT INTO", db.Last.CommandText);
        // SubType1 is stored as "SubType-1", not under its enum name.
        Assert.Equal("SubType-1", db.Last["EntityType"]);
    }
}
