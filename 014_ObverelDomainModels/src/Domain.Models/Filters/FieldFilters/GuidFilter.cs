/*
 * A Guid-valued filter with no conversions, so it must be built explicitly.
 */
using System;
using System.Collections.Generic;

namespace Obverel.Domain.Models.Filters.FieldFilters
{
    public class GuidFilter : BaseFieldFilter<List<Guid>, GuidMatchType>
    {
        
    }
}
