using System;
using System.ComponentModel.DataAnnotations;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.FieldFilters
{
    /// <summary>
    /// What type of matching to perform for the field filter
    /// </summary>
    /// <summary>
    ///
    /// | Type | Requirements | Behavior |
    /// |---|---|---| 
    /// | MatchAny | `values` contains at least one item | Returns objects where the value matches one of the items in `values` | 
    /// | IsEmpty | `values` is empty | Returns objects where the value is null or empty | 
    /// | HasValue | `values` is empty | Returns objects where the value is neither null nor empty | 
    /// | CustomRange | `values` contains exactly 2 items | Returns objects where the field value falls between the two specified dates (inclusive) | 
    /// | Today | `values` is empty | Returns objects where the field value is today's date | 
    /// | Yesterday | `values` is empty | Returns objects where the field value is yesterday's date | 
    /// | Tomorrow | `values` is empty | Returns objects where the field value is tomorrow's date | 
    /// | ThisWeek | `values` is empty | Returns objects where the field value falls within the current week (Sunday to Saturday, inclusive) | 
    /// | LastWeek | `values` is empty | Returns objects where the field value falls within the previous week (Sunday to Saturday, inclusive) | 
    /// | NextWeek | `values` is empty | Returns objects where the field value falls within the next week (Sunday to Saturday, inclusive) | 
    /// | ThisMonth | `values` is empty | Returns objects where the field value falls within the current month (1st to last day, inclusive) | 
    /// | LastMonth | `values` is empty | Returns objects where the field value falls within the previous month (1st to last day, inclusive) | 
    /// | NextMonth | `values` is empty | Returns objects where the field value falls within the next month (1st to last day, inclusive) | 
    /// | ThisYear | `values` is empty | Returns objects where the field value falls within the current year (January 1st to December 31st, inclusive) |
    /// | LastYear | `values` is empty | Returns objects where the field value falls within the previous year (January 1st to December 31st, inclusive) |
    /// | NextYear | `values` is empty | Returns objects where the field value falls within the next year (January 1st to December 31st, inclusive) |
    [SwaggerSchema(Description = "\r\n\r\n\r\n\r\n" +
        "| Type | Requirements | Behavior |\r\n" +
        "|---|---|---|\r\n" +
        "| MatchAny | `values` contains at least one item | Returns objects where the value matches one of the items in `values` |\r\n" +
        "| IsEmpty | `values` is empty | Returns objects where the value is null or empty |\r\n" +
        "| HasValue | `values` is empty | Returns objects where the value is neither null nor empty |\r\n" +
        "| CustomRange | `values` contains exactly 2 items | Returns objects where the field value falls between the two specified dates (inclusive) |\r\n" +
        "| Today | `values` is empty | Returns objects where the field value is today's date |\r\n" +
        "| Yesterday | `values` is empty | Returns objects where the field value is yesterday's date |\r\n" +
        "| Tomorrow | `values` is empty | Returns objects where the field value is tomorrow's date |\r\n" +
        "| ThisWeek | `values` is empty | Returns objects where the field value falls within the current week (Sunday to Saturday, inclusive) |\r\n" +
        "| LastWeek | `values` is empty | Returns objects where the field value falls within the previous week (Sunday to Saturday, inclusive) |\r\n" +
        "| NextWeek | `values` is empty | Returns objects where the field value falls within the next week (Sunday to Saturday, inclusive) |\r\n" +
        "| ThisMonth | `values` is empty | Returns objects where the field value falls within the current month (1st to last day, inclusive) |\r\n" +
        "| LastMonth | `values` is empty | Returns objects where the field value falls within the previous month (1st to last day, inclusive) |\r\n" +
        "| NextMonth | `values` is empty | Returns objects where the field value falls within the next month (1st to last day, inclusive) |\r\n" +
        "| ThisYear | `values` is empty | Returns objects where the field value falls within the current year (January 1st to December 31st, inclusive) |\r\n" +
        "| LastYear | `values` is empty | Returns objects where the field value falls within the previous year (January 1st to December 31st, inclusive) |\r\n" +
        "| NextYear | `values` is empty | Returns objects where the field value falls within the next year (January 1st to December 31st, inclusive) |\r\n")]
    public enum DateOnlyMatchTypeDTO
    {
        // returns objects where the value matches one of the items in `values`
        MatchAny,

        // returns objects where the value is null or empty
        IsEmpty,

        // returns objects where the value is neither null nor empty
        HasValue,

        // returns objects where the field value falls between the two specified dates (inclusive)
        CustomRange,

        // returns objects where the field value is today's date
        Today,

        // returns objects where the field value is yesterday's date
        Yesterday,

        // returns objects where the field value is tomorrows date (inclusive)
        Tomorrow,

        // returns objects where the field value falls within the current week (Sunday to Saturday, inclusive)
        ThisWeek,

        // returns objects where the field value falls within the previous week (Sunday to Saturday, inclusive)
        LastWeek,

        // returns objects where the field value falls within the next week (Sunday to Saturday, inclusive)
        NextWeek,

        // returns objects where the field value falls within the current month (1st to last day, inclusive)
        ThisMonth,

        // returns objects where the field value falls within the previous month (1st to last day, inclusive)
        LastMonth,

        // returns objects where the field value falls within the next month (1st to last day, inclusive)
        NextMonth,

        // returns objects where the field value falls within the current year (January 1st to December 31st, inclusive)
        ThisYear,

        // returns objects where the field value falls within the previous year (January 1st to December 31st, inclusive)
        LastYear,

        // returns objects where the field value falls within the next year (January 1st to December 31st, inclusive)
        NextYear
    }
}
